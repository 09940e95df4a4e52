/*
 * Sorts the rows of a WinForms ListView that holds GroupMem entries by one column, with a chain of
 * earlier sort keys as tie-breakers. Each new comparer takes the list's current sorter as its
 * predecessor unless Shift is held. Setup then resolves the column, and when the predecessor
 * sorted that same column it flips the direction and takes that predecessor's place. Compare has
 * GetValues pull strings, dates or booleans from the column's tag, which is either a built-in
 * employee field or a custom Field. It compares them, applies the reversal and passes ties to the
 * predecessor recursively.
 */
using static HQ.Groups;
using System;
using System.Collections;
using Form = System.Windows.Forms;

namespace HQ;

 

internal class EntryComparer : IComparer
{
    /// <summary>
    /// Predecessor in the sort chain, consulted only when this comparer finds a tie; null ends the
    /// chain.
    /// </summary>
    private EntryComparer mPrev;
    /// <summary>
    /// Stays null when Setup was given an index past the last column, and then every comparison at
    /// this level is a tie.
    /// </summary>
    private Form.ColumnHeader mColumn;
    private Form.ListView mListView;
    /// <summary>
    /// True when this comparer sorts descending; only Setup sets it, when the same column is sorted
    /// twice in a row.
    /// </summary>
    private bool mReverseOrder;
    protected EntryComparer(Form.ListView inListView)
    {
        mListView=inListView;
        // The list's current sorter becomes the tie-breaker, so sorting by Last Name and then by
        // Hire Date orders by hire date, then last name.
        mPrev= (EntryComparer) mListView.ListViewItemSorter;
        // Holding Shift starts a fresh chain with no tie-breakers.
        if(App.Utilities.IsShiftKeyDown())
        {
            mPrev=null;
        }
    }
    public EntryComparer(Form.ListView inListView,int inColumn) :this(inListView)
    { 
        Setup(inColumn);
    }
    /// <summary>
    /// Negative keys name a built-in field by its negated value, positive keys match a custom
    /// Field's Key, and zero or no match falls back to column 0.
    /// </summary>
    public EntryComparer(Form.ListView inListView, long inColumnKey) : this(inListView)
    {
        int col=0;
        if (inColumnKey!=0)
        {
            if (inColumnKey<0)
            {
                // column keys need to be preserved, but field ids can overlap   -- hack alert
                int i=0;
                // For example, a key of -5 selects the header whose field value is 5.
                EDBFields col_field=(EDBFields) ((int) (inColumnKey*-1));
                foreach (Form.ColumnHeader c in mListView.Columns)
                {
                    if (c.Tag is GroupColumnHeaderData gc && gc.mColumnField==col_field)
                    {
                        col=i;
                        break;
                    }
                    i++;
                }
            }
            else
            {
                int i=0;
                foreach (Form.ColumnHeader c in mListView.Columns)
                {
                    // Only columns whose tag is not GroupColumnHeaderData are cast to Field here.
                    if (!(c.Tag is GroupColumnHeaderData) && ((Field) c.Tag).Key==inColumnKey)
                    {
                        col=i;
                        break;
                    }
                    i++;
                }
            }
        }
        Setup(col);
    }
    protected void Setup(int inColumn)
    {
        // Indexes past the end leave mColumn null rather than throwing.
        if (inColumn>= mListView.Columns.Count)
        {
            return;
        }
        mColumn=mListView.Columns[inColumn];
        // Sorting the same column as the immediate predecessor flips that predecessor's direction
        // and replaces it, so repeated sorts on one header toggle the order without stacking
        // copies of it. Sorting Last Name, then Hire Date, then Hire Date again gives descending
        // Hire Date with Last Name as tie-breaker.
        if(mPrev !=null
                &&(mPrev.Column==mColumn))
        {
            mReverseOrder= !mPrev.Reverse;
            mPrev=mPrev.mPrev;
        }
    }
    /// <summary>
    /// Trims the chain so at most inGenerations predecessors remain; 0 drops them all and 1 keeps
    /// only the immediate predecessor.
    /// </summary>
    protected void ClearPrev(int inGenerations)
    {
        if (inGenerations<=0)
        {
            mPrev=null;
            return;
        }
        if (mPrev !=null)
        {
            mPrev.ClearPrev(inGenerations-1);
        }
    }
 
    public Form.ColumnHeader Column =>mColumn; 
    public bool Reverse =>mReverseOrder;
    /// <summary>
    /// Sets only the flags and values that apply to the column, so callers must initialise every
    /// ref argument first. Built-in fields missing from the switch leave all flags false, which
    /// makes the entries tie here.
    /// </summary>
    protected void GetValues(GroupMem xx,GroupMem yy,
                             ref bool check_string,ref string xs,ref string ys,
                             ref bool check_dt,ref DateTime xdt,ref DateTime ydt, 
                             ref bool check_bool,ref bool? xb,ref bool? yb)
    {
        // With no column every flag stays false and the entries tie.
        if (mColumn==null) { return;}
        // hard coded fields
        if (mColumn.Tag is GroupColumnHeaderData header_data)
        {
            EDBFields type=header_data.mColumnField;
            switch(type)
            {
                case EDBFields.eEmployeeID:
                    check_string=true;
                    xs=xx.EmployeeID;ys=yy.EmployeeID;
                    break;
                case EDBFields.eNameLF:
                    check_string=true;
                    xs=xx.LastName+", "+xx.FirstName;
                    ys=yy.LastName+", "+yy.FirstName;
                    break;
                case EDBFields.eNameFL:
                    check_string=true;
                    xs=xx.FirstName+" "+xx.LastName;
                    ys=yy.FirstName+" "+yy.LastName;
                    break;
                case EDBFields.eLastName:
                    check_string=true;
                    xs=xx.LastName;     ys=yy.LastName;
                    break;
                case EDBFields.eFirstName:
                    check_string=true;
                    xs=xx.FirstName;    ys=yy.FirstName;
                    break;
                case EDBFields.eMiddleName:
                    check_string=true;
                    xs=xx.MiddleName;   ys=yy.MiddleName;
                    break;
                case EDBFields.eGender:
                    check_string=true;
                    xs=xx.Gender;       ys=yy.Gender;
                    break;
                case EDBFields.eSSN:
                    check_string=true;
                    xs=xx.SSN;          ys=yy.SSN;
                    break;
                case EDBFields.eDOB:
                    check_dt=true; xdt=xx.DOB;          ydt=yy.DOB;     
                    break;
                case EDBFields.eHireDate:       
                    check_dt=true; xdt=xx.HireDate;     ydt=yy.HireDate;     
                    break;
                case EDBFields.eTermDate:
                    check_dt=true; xdt=xx.TermDate; ydt=yy.TermDate;  
                    break;
                case EDBFields.eComments:
                    check_string=true;
                    xs=xx.Comments; ys=yy.Comments;
                    break;
                case EDBFields.eUser :
                    check_string=true;
                    xs=xx.User; ys=yy.User;
                    break;
                // Age is ordered by date of birth.
                case EDBFields.eAge :
                    check_dt=true; xdt=xx.DOB;ydt=yy.DOB; 
                    break;
                case EDBFields.eAppDate :
                    check_dt=true; xdt=xx.AppDate;ydt=yy.AppDate;     
                    break;
                case EDBFields.eStatus :
                    check_string=true;
                    xs=Employee.Status(xx.Classification,xx.Status);
                    ys=Employee.Status(yy.Classification,yy.Status);
                    break;
                case EDBFields.eClassification :
                    check_string=true;
                    xs=Employee.Classification(xx.Classification);
                    ys=Employee.Classification(yy.Classification);
                    break;
                case EDBFields.eType :
                    check_string=true;
                    xs=Employee.EmployeeType(xx.EmpType);
                    ys=Employee.EmployeeType(yy.EmpType);
                    break;
                case EDBFields.eSalary :
                    check_string=true;
                    xs=Employee.PayrollType(xx.PayrollType);
                    ys=Employee.PayrollType(yy.PayrollType);
                    break;
                case EDBFields.eMaxHours :
                    check_string=true;
                    // MaxHours and Rating are compared as text, so "10" orders before "9".
                    xs=xx.MaxHours.ToString();
                    ys=yy.MaxHours.ToString();
                    break;
                case EDBFields.eEligibleRehire :
                    check_bool=true; xb=xx.EligibleForRehire;  yb=yy.EligibleForRehire;
                    break;
                case EDBFields.eAccomodations :
                    check_string=true;
                    xs=xx.Accomodations;    ys=yy.Accomodations;
                    break;
                case EDBFields.eRating :
                    check_string=true;
                    xs=xx.Rating.ToString();
                    ys=yy.Rating.ToString();
                    break;
                case EDBFields.eDivision :
                    check_string=true;
                    xs=xx.Division;       ys=yy.Division;
                    break;
                case EDBFields.eLMStatus:
                    check_string=true;
                    xs=xx.LMStatus;       ys=yy.LMStatus;
                    break;
                case EDBFields.eLMDate :
                    check_dt=true;
                    // Missing dates become DateTime.MinValue and so order before any real date.
                    xdt=xx.LMDate??DateTime.MinValue;    ydt=yy.LMDate??DateTime.MinValue;
                    break;
                case EDBFields.eLMCheckDate :
                    check_dt=true;
                    xdt=xx.LMCheckReceived??DateTime.MinValue;    ydt=yy.LMCheckReceived??DateTime.MinValue;
                    break;
                case EDBFields.eLMCheckNum :
                    check_string=true;
                    xs=xx.LMCheckNum;       ys=yy.LMCheckNum;
                    break;
                case EDBFields.eLMPSB50 :
                    check_dt=true;
                    xdt=xx.LMPSB50Date??DateTime.MinValue;    ydt=yy.LMPSB50Date??DateTime.MinValue;
                    break;
            }
        }
        else
        {
            // custom fields
            Field col_field=(Field) mColumn.Tag;
            switch(col_field.Type)
            {
                case EFieldType.eText:
                case EFieldType.eDocument:
                    xs=xx.TextValue(col_field);
                    ys=yy.TextValue(col_field);
                    check_string=true;
                    break;
                case EFieldType.eBoolean:
                    xb=xx.BoolValue(col_field);
                    yb=yy.BoolValue(col_field);
                    check_bool=true;
                    break;
                case EFieldType.eDate :
                case EFieldType.eDateTime :
                    xdt=xx.DateTimeValue(col_field);
                    ydt=yy.DateTimeValue(col_field);
                    check_dt=true;
                    break;
                case EFieldType.eEnum :
                    xs=xx.TextKeyValue(col_field);
                    ys=yy.TextKeyValue(col_field);
                    check_string=true;
                    break;
                // Text like "Forklift 3/14/2020" is split into the prefix "Forklift ", compared as
                // text, and a trailing date that breaks ties.
                case EFieldType.eLicense :
                case EFieldType.eSkill :
                case EFieldType.eReceivable:
                    bool check_pre=false;
                    xs=xx.TextValue(col_field);
                    ys=yy.TextValue(col_field);
                    check_string=true;
                    // Both values need a slash for the date split to be tried.
                    int closeParen1=xs.IndexOf('/');
                    int closeParen2=ys.IndexOf('/');
                    if (closeParen1>=0 && closeParen2>=0)
                    { 
                        // back up to preceeding number
                        while (closeParen1>0)
                        { 
                            if (!Char.IsDigit(xs[--closeParen1]))
                            { 
                                break;
                            }
                        }
                        closeParen1++;
                        while (closeParen2>0)
                        { 
                            if (!Char.IsDigit(ys[--closeParen2]))
                            { 
                                break;
                            }
                        }
                        closeParen2++;
                        // Both tails must parse as dates under the current culture; otherwise
                        // check_dt stays false and the full strings are compared.
                        check_pre=DateTime.TryParse(xs.Substring(closeParen1),out xdt);
                        if (check_pre)
                        { 
                            check_pre=DateTime.TryParse(ys.Substring(closeParen2),out ydt);
                        }
                        if (check_pre)
                        {
                            // Only after both parses succeed are the prefixes cut down to the text
                            // before the date.
                            xs=xs.Substring(0,closeParen1);
                            ys=ys.Substring(0,closeParen2); 
                            check_dt=true;
                        }
                    }
                    break;
               // Any other custom type compares by its text value.
               default:
                    xs=xx.TextValue(col_field);
                    ys=yy.TextValue(col_field);
                    check_string=true;
                    break;
            }
        }
        return ;
    }
    public int Compare(object x,object y)
    {
        // Both arguments are converted with as, so anything that is not a GroupMem becomes null.
        GroupMem p1=x as GroupMem;
        GroupMem p2=y as GroupMem;
        return Compare(p1,p2);
    }
    protected int Compare(GroupMem xx,GroupMem yy)
    {
        bool check_string, check_dt ,check_bool;
        check_string=check_dt=check_bool=false;
        string xs,ys;
        bool?xb,yb;
        DateTime xdt,ydt;
        // Initialised because GetValues sets only the values for the column's kind.
        xs=ys=null;xb=yb=false;xdt=ydt=DateTime.MinValue;
        GetValues(xx,yy, ref check_string,ref xs,ref ys, ref check_dt,ref xdt,ref ydt,ref check_bool,ref xb,ref yb);
        int retval=0;
        // Only license, skill and receivable columns with parsable dates set both flags: the text
        // prefix decides first and the date breaks ties.
        if (check_string && check_dt)
        {
            // Case-insensitive comparison; a null string orders before a non-null one.
            retval=string.Compare(xs,ys,true);
            if (retval==0)
            {
                if (xdt<ydt)
                { retval=-1;}
                else if (xdt>ydt)
                { retval=1;}
                else
                { retval=0;}
            }
        }
        else if (check_string)
        {
            retval=string.Compare(xs,ys,true);
        }
        else if (check_dt)
        {
            if (xdt<ydt)
            { retval=-1;}
            else if (xdt>ydt)
            { retval=1;}
            else
            { retval=0;}
        }
        else if (check_bool)
        {
            // Orders null before false and false before true; these three returns leave the method
            // before the reversal and tie-break below.
            if (xb==null && yb==null)
            { return 0;}
            if (xb==null)
            { return -1;}
            if (yb==null)
            { return 1;}
            if ((bool)xb==false && (bool) yb==true )
            { retval=-1;}
            else if ((bool)xb==true && (bool) yb==false )
            { retval=1;}
            else
            { retval=0;}

        }
        // Reversal applies to this column only and happens before the fallback, so predecessors
        // keep their own directions.
        if (mReverseOrder)
        { 
            retval*=-1;
        }
        // Recurses down the chain until some level gives a non-zero result or the chain ends.
        if (retval==0 && mPrev!=null)
        {
            retval=mPrev.Compare(xx,yy);
        }
        return retval;
    }
}
