/*
 * Runs an applicant-progress window: it loads divisions, alternate authorization rules, lookup
 * tables and vacancies, and matches applicants against them. The constructor runs a fixed load
 * sequence. LoadData builds option panels of checkboxes from database tables and then restores
 * each checkbox from the user's saved rows in hroptions. Only after that does it stack the panels
 * and load vacancies, columns and applicants. Saving writes one hroptions row per checkbox, keyed
 * by option type, reference and user. Each panel's own show checkbox is stored under the common
 * option type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using HQ.App;
using HQ.DevSupport;

namespace HQ.HR
{
    public partial class AppProgress : Form
    {
        private GroupTabMap mCurGroup;
        private readonly ConnMgr mConnMgr;
        private readonly MainForm mMainForm;
        /// <summary>
        /// Set to true only while LoadDefaultSettings copies saved values into the checkboxes, and
        /// reset to false when it finishes.
        /// </summary>
        private bool mLoading;
        /// <summary>
        /// Key of the selected division. It is filled by Division.LoadDivisions at construction and
        /// replaced in HandleDivision when the user picks another division item.
        /// </summary>
        private PrimaryKey mDivision;
        private List<EmpFringe> mFringe;
        private ArrayList mPerms;
        private List<GroupTabMap> mGroupTabAssigns;
        List<SApplicant> mApplicants;
        List<SApplicant> mMatchedApplicants;
        List<SVacancyAssign> mVacancyAssigns;
        /// <summary>
        /// Rebuilt from hraltauths by LoadAltAuths and handed, as the same list instance, to the
        /// DefineAltAuths dialog.
        /// </summary>
        List<SAltAuth> mAltAuths;

        List<PrimaryKey> mDivOverrides;

        private IContainer components;
        private ToolStripContainer toolStripContainer1;
        private TabControl tc_General;
        private TabPage tabPage1;
        private Panel p_SiteDetails;
        private ToolStrip ts_Support;
        private ToolStripButton b_Edit;
        private Panel p_Options;
        private Panel p_Vacancies;
        private Button b_MapAllSites;
        private Button b_ShowSiteMap;
        private Panel p_Fringe;
        private Panel p_Academy;
        private Button b_ShowAppMap;
        private Panel p_Skills;
        private Panel p_Licenses;
        private Panel p_Common;
        private CheckBox c_ShowZip;
        private CheckBox c_ShowDistance;
        private CheckBox c_ShowDOB;
        private CheckBox c_ShowAge;
        private CheckBox c_ShowExpired;
        private CheckBox c_ShowDenied;
        private Panel p_Applicants;
        private TextBox t_SearchApplicants;
        private ListView lv_Applicants;
        private ColumnHeader ch_LastName;
        private ColumnHeader ch_FirstName;
        private TreeView tv_Vacancies;
        private CheckBox c_ShowFringe;
        private ToolStripMenuItem editClassLicenseMapToolStripMenuItem;
        private ToolStripMenuItem editAuthorizationProxiesToolStripMenuItem;
        private CheckBox c_ShowSkills;
        private CheckBox c_ShowLicenses;
        private CheckBox c_ShowAcademy;
        private Panel p_Auths;
        private CheckBox c_ShowAuths;
        private Panel p_Receivables;
        private CheckBox c_ShowReceivables;
        private Panel p_Groups;
        private CheckBox c_ShowGroups;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem toolStripMenuItem3;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem mi_Overrides;
        private ColumnHeader ch_Age;
        private ColumnHeader ch_DOB;
        private ColumnHeader ch_Distance;
        private ColumnHeader ch_Zip;
        private GroupBox groupBox3;
        private GroupBox groupBox1;
        private Label label3;
        private Label label2;
        private Label l_PostPIN;
        private Label l_PostLoc;
        private Label l_SitePIN;
        private Label l_SiteComments;
        private Label l_Client;
        private Label l_Contract;
        private Label label5;
        private Label label4;
        private Label l_DOW;
        private Label label10;
        private Label l_ShiftComments;
        private Label label13;
        private Label l_ShiftUniform;
        private Label label12;
        private Label label8;
        private Label label6;
        private Label l_End;
        private Label l_Start;
        private Label l_EndDate;
        private Label l_StartDate;
        private GroupBox groupBox2;
        private Label label1;
        private ListView lv_Reqs;
        private ColumnHeader columnHeader1;
        private ToolStripButton b_NotePad;
        private ToolStripButton b_CallNotes;
        private ToolStripButton b_Documents;
        private ToolStrip ts_HR;
        private ToolStripButton b_Assign;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton b_Checklist;
        private ToolStripButton b_HireRequest;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton b_Hire;
        private ToolStripButton b_Deny;
        private ToolStrip ts_Group;
        private ToolStripButton tb_AddPeople;
        private ToolStripButton b_AddPhantom;
        private ToolStripButton tb_RemovePeople;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton tb_Edit;
        private ToolStripDropDownButton b_PrintMenu;
        private ToolStripMenuItem mi_PrintGroup;
        private ToolStripMenuItem mi_PrintLabels;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripDropDownButton toolStripDropDownButton1;
        private ToolStripMenuItem customFieldsToolStripMenuItem;
        private ToolStripMenuItem groupOPtionsToolStripMenuItem;
        private ToolStripMenuItem selectGroupsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem mi_LinkPhantoms;
        private ToolStripButton b_EditPerson;
        private ToolStripButton b_Archive;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton b_DefineAltAuths;
        private ToolStripButton b_ReviewApp;
        private CheckBox c_IgnoreReqs;
        private ContextMenuStrip cm_Vacancies;
        private ToolStripMenuItem mi_EditVacancy;
        private ToolStripMenuItem mi_DeleteVacancy;
        private Label l_VacComments;
        private ImageList il_Vacancies;
        private CheckBox c_ShowAppDate;
        private ColumnHeader ch_AppDate;
        private ToolStripButton b_Disqualify;
        private CheckBox c_ShowLastNote;
        private ColumnHeader ch_LastNote;
        private ToolStripMenuItem mi_SplitVacancy;
        private Label l_Hours;
        private Label label7;
        private ColumnHeader ch_AssignedHours;
        private CheckBox c_ShowAssignedHours;
        private ToolStripPanel BottomToolStripPanel;
        private ToolStripPanel TopToolStripPanel;
        private ToolStripPanel RightToolStripPanel;
        private ToolStripPanel LeftToolStripPanel;
        private ToolStripContentPanel ContentPanel;
        private ToolStripMenuItem mi_SelectGroups;
        private ToolStripMenuItem mi_VacancyList;
        private ToolStripDropDownButton b_Divisions;
        private ToolStripButton b_Tests;
        private CheckBox c_OverideDiv;
        private Button b_OverrideDiv;

        private List<GroupTabMap> mGroups = new List<GroupTabMap>();

        /// <summary>
        /// The load calls run in this order, so LoadPerms has already run when LoadData starts, and
        /// the toolbars are updated only after every list is filled.
        /// </summary>
        public AppProgress( ConnMgr inConnMgr, MainForm inMainForm )
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mMainForm = inMainForm;

            // Neither the sorter nor the search manager is kept in a field. Each is created with
            // the control it works on, and the search manager's DoSearch event is wired to
            // SearchApplicants.
            new StringSorter( lv_Applicants, 0, true );

            new SearchManager( t_SearchApplicants, 1 ).DoSearch += new SearchManager.SearchManagerDelegate( SearchApplicants );

            LoadDivisions();
            LoadAltAuths();
            LoadPerms();
            LoadData();
            LoadAppMgrGroups();
            UpdateToolbars();
        }

        /// <summary>
        /// Fills the b_Divisions drop-down, wires each item to HandleDivision and returns the
        /// starting division through mDivision.
        /// </summary>
        private void LoadDivisions()
        {
            Division.LoadDivisions( mConnMgr, b_Divisions, true, HandleDivision, out mDivision );
        }

        /// <summary>
        /// Works as a radio group: every division item is unchecked, then the chosen one is checked
        /// and the vacancies are reloaded. A sender that is not a NORDADEXMenuItem is ignored.
        /// </summary>
        protected void HandleDivision( object sender, EventArgs e )
        {
            NORDADEXMenuItem item = sender as NORDADEXMenuItem;

            if( item == null )
                return;

            // Only menu items carry a Checked state, so separators or other drop-down entries are
            // passed over.
            foreach( var obj in b_Divisions.DropDownItems )
            {
                if( obj is ToolStripMenuItem )
                    ( (ToolStripMenuItem)obj ).Checked = false;
            }

            mDivision = item.Key;
            item.Checked = true;

            LoadVacancies();

        }




        /// <summary>
        /// The text handed in by the search manager is not used here; the whole applicant list is
        /// rebuilt by SetupApplicantList.
        /// </summary>
        private void SearchApplicants( object sender, string inText )
        {
            SetupApplicantList();
        }

        private void SearchVacancies( object sender, string inText )
        {
        }

        /// <summary>
        /// Blanks the vacancy detail labels and empties the requirements list, so nothing from a
        /// previous selection is left showing.
        /// </summary>
        private void ClearFields()
        {
            l_Client.Text = "";
            l_Contract.Text = "";
            l_DOW.Text = "";
            l_Hours.Text = "";
            l_PostLoc.Text = "";
            l_PostPIN.Text = "";
            l_ShiftComments.Text = "";
            l_SiteComments.Text = "";
            l_SitePIN.Text = "";
            l_ShiftUniform.Text = "";
            l_Start.Text = "";
            l_StartDate.Text = "";
            l_End.Text = "";
            l_EndDate.Text = "";
            lv_Reqs.Items.Clear();
        }

        /// <summary>
        /// Builds mAltAuths from scratch, one SAltAuth per hraltauths row. The subquery adds a
        /// CompCount column, so hrcomps is queried only for rules that have components. A rule with
        /// a count of 0 keeps mComps unset rather than getting an empty list.
        /// </summary>
        private void LoadAltAuths()
        {
            mAltAuths = new List<SAltAuth>();

            string qs = "SELECT hraltauths.*,(SELECT COUNT(*) FROM hrcomps WHERE FK_AltAuths=hraltauths.PK_Index) AS CompCount FROM hraltauths";
            // The same Query object is reused for the inner hrcomps lookups. This works because
            // Run returns the outer table before Reset swaps in the inner SQL, and it is closed
            // once after the loop.
            Query qlhra = new Query( mConnMgr, qs, "hraltauths" );
            foreach( DataRow drhra in qlhra.Run().Rows )
            {
                SAltAuth aa = new SAltAuth( drhra );
                mAltAuths.Add( aa );

                // COUNT(*) comes back as a 64-bit value, so the boxed value is unboxed as long
                // before the comparison.
                if( (long)drhra["CompCount"] != 0 )
                {
                    aa.mComps = new List<AppProgress.SAltAuthComp>();

                    qs = "SELECT * FROM hrcomps WHERE FK_AltAuths=@FK_AltAuths";
                    qlhra.Reset( qs );
                    qlhra.AddInputParameter( "@FK_AltAuths", aa.mKey );
                    foreach( DataRow drhrc in qlhra.Run().Rows )
                    {
                        SAltAuthComp aac = null;
                        PrimaryKey pk = new PrimaryKey( drhrc, PrimaryKey.EOwner.eUnknown );
                        var owner = (PrimaryKey.EOwner)drhrc["Owner"];
                        var ownerKey = new PrimaryKey( drhrc, "OwnerKey", PrimaryKey.EOwner.eUnknown );
                        // Action is stored as a plain int and cast to the ETest enum of whichever
                        // component type the owner selects. The same number can therefore mean a
                        // different test for licenses, skills, authorizations, fringe and classes.
                        var action = (int)drhrc["Action"];
                        switch( owner )
                        {
                            case PrimaryKey.EOwner.eLicenseType:
                                aac = new SAltAuthComp_License( pk, (SAltAuthComp_License.ETest)action, ownerKey );
                                break;

                            case PrimaryKey.EOwner.eSkillType:
                                aac = new SAltAuthComp_Skill( pk, (SAltAuthComp_Skill.ETest)action, ownerKey );
                                break;

                            case PrimaryKey.EOwner.eAuthorization:
                                aac = new SAltAuthComp_Auth( pk, (SAltAuthComp_Auth.ETest)action, ownerKey );
                                break;

                            case PrimaryKey.EOwner.eFringe:
                                aac = new SAltAuthComp_Fringe( pk, (SAltAuthComp_Fringe.ETest)action, ownerKey );
                                break;

                            case PrimaryKey.EOwner.eClassType:
                                aac = new SAltAuthComp_Class( pk, (SAltAuthComp_Class.ETest)action, ownerKey );
                                break;

                            // Here continue moves on to the next hrcomps row. A component with an
                            // owner type not listed above is therefore never added to mComps.
                            default:
                                continue;
                        }

                        aa.mComps.Add( aac );
                    }
                }
            }

            qlhra.Close();
        }

        private void b_DefineAltAuths_Click( object sender, EventArgs e )
        {
            DoOverrides();
        }

        /// <summary>
        /// Opens DefineAltAuths modally on the shared mAltAuths list and then reruns
        /// MatchApplicants, whatever the dialog returned.
        /// </summary>
        private void DoOverrides()
        {
            DefineAltAuths dab = new DefineAltAuths( mConnMgr, mAltAuths );
            dab.ShowDialog( this );

            MatchApplicants();
        }

        /// <summary>
        /// The order matters here. The panel builders must run before LoadDefaultSettings, because
        /// saved values can only be restored into checkboxes that already exist.
        /// PositionOptionPanels comes after the settings because panel heights depend on the
        /// restored show checkboxes. Vacancy assignments are loaded before vacancies, and the
        /// columns are built before applicants are listed.
        /// </summary>
        private void LoadData()
        {
            ClearFields();
            LoadFringe();
            LoadClasses();
            LoadLicenses();
            LoadSkills();
            LoadAuthorizations();
            LoadReceivables();
            LoadGroups();
            LoadDefaultSettings();
            PositionOptionPanels();
            LoadVacancyAssigns();
            LoadVacancies();
            BuildColumns();
            LoadApplicants();
        }

        /// <summary>
        /// Sizes one option panel and places it directly under inTop, then returns it so the caller
        /// can chain the next panel. When the show checkbox is ticked and the loader stored a full
        /// height in Tag, the panel opens to that height. Otherwise it shrinks to just below its
        /// checkbox. For example, Tag 120 with the box ticked gives a height of 120. Unticked, with
        /// the checkbox bottom at 20, it gives 22.
        /// </summary>
        private Panel ResizePanel( Panel inTop, Panel inPanel, CheckBox inCB, ref bool ioAltColor ) // return bottom panel
        {
            if( inCB.Checked && inPanel.Tag != null )
                inPanel.Size = new Size( inPanel.Width, (int)inPanel.Tag );
            else
                inPanel.Size = new Size( inPanel.Width, inCB.Bottom + 2 );
            inPanel.Top = inTop.Bottom;

            // The background alternates between a light tint and white on each call, and the flag
            // is flipped through ref so the next panel gets the other colour.
            inPanel.BackColor = ioAltColor
                ? Color.FromArgb( 0xec, 0xff, 0xff )
                : Color.White;
            ioAltColor = !ioAltColor;

            // A panel that holds only its own show checkbox has no options to pick from, so it is
            // disabled.
            inPanel.Enabled = inPanel.Controls.Count > 1;

            return inPanel;
        }

        /// <summary>
        /// Stacks the seven option panels below p_Common in this fixed order. Because altColor
        /// starts true, p_Fringe is tinted, p_Academy is white, p_Receivables is tinted, and so on
        /// down to p_Auths.
        /// </summary>
        private void PositionOptionPanels()
        {
            bool altColor = true;

            Panel prevPanel = p_Common;
            prevPanel = ResizePanel( prevPanel, p_Fringe, c_ShowFringe, ref altColor );
            prevPanel = ResizePanel( prevPanel, p_Academy, c_ShowAcademy, ref altColor );
            prevPanel = ResizePanel( prevPanel, p_Receivables, c_ShowReceivables, ref altColor );
            prevPanel = ResizePanel( prevPanel, p_Groups, c_ShowGroups, ref altColor );

            prevPanel = ResizePanel( prevPanel, p_Licenses, c_ShowLicenses, ref altColor );
            prevPanel = ResizePanel( prevPanel, p_Skills, c_ShowSkills, ref altColor );
            prevPanel = ResizePanel( prevPanel, p_Auths, c_ShowAuths, ref altColor );
        }

        /// <summary>
        /// Writes one per-user option row through the caller's NonQuery. The MySQL REPLACE
        /// statement inserts the row, or replaces an existing one whose unique key collides, so
        /// saving twice does not add rows on that key.
        /// </summary>
        private void SaveOneSetting( NonQuery q,
                                     EOptType inOptType,
                                     long inOptRef,
                                     bool v )
        {
            string qs;
            
            qs = "REPLACE hroptions SET OptType=@OptType, OptRef=@OptRef, Value=@Value, FK_Users=@FK_Users";
            q.Reset( qs );
            q.AddInputParameter( "@OptType", (int)inOptType );
            q.AddInputParameter( "@OptRef", inOptRef );
            q.AddInputParameter( "@Value", v );
            q.AddInputParameter( "@FK_Users", mConnMgr.UserKey );
            q.Run();
        }

        /// <summary>
        /// Saves one panel. The panel's option type is mapped to its common reference so that the
        /// show checkbox is stored under eCommon. Then one row is written per other control, using
        /// the Index of the PrimaryKey in its Tag. Any option type not listed, eCommon included,
        /// returns before anything is written.
        /// </summary>
        private void SaveOnePanel( NonQuery q,
                                   Panel inPanel,
                                   CheckBox inCB,
                                   EOptType inOptType )
        {
            EOptRef_Common eOptRef_common = EOptRef_Common.eUnknown;

            switch( inOptType )
            {
                default:
                    return;

                case EOptType.eLicense:
                    eOptRef_common = EOptRef_Common.eLicense;
                    break;

                case EOptType.eFringe:
                    eOptRef_common = EOptRef_Common.eFringe;
                    break;

                case EOptType.eSkill:
                    eOptRef_common = EOptRef_Common.eSkill;
                    break;

                case EOptType.eAuth:
                    eOptRef_common = EOptRef_Common.eAuth;
                    break;

                case EOptType.eGroup:
                    eOptRef_common = EOptRef_Common.eGroup;
                    break;

                case EOptType.eAcademy:
                    eOptRef_common = EOptRef_Common.eAcademy;
                    break;

                case EOptType.eReceivable:
                    eOptRef_common = EOptRef_Common.eReceivable;
                    break;
            }

            SaveOneSetting( q, EOptType.eCommon, (int)eOptRef_common, inCB.Checked );

            // Every control other than the show checkbox is taken to be a CheckBox tagged with a
            // PrimaryKey, as the Load* builders create them. For example, p_Licenses with three
            // licenses writes one eCommon row and three eLicense rows.
            foreach( Control c in inPanel.Controls )
            {
                if( c != inCB )
                    SaveOneSetting( q, inOptType, ( (PrimaryKey)c.Tag ).Index, ( (CheckBox)c ).Checked );
            }
        }

        /// <summary>
        /// Saves a single setting with its own NonQuery, which is opened and closed around the one
        /// write.
        /// </summary>
        private void SaveDefaultSetting( EOptType inOptType,
                                         long inOptRef,
                                         bool v )
        {
            NonQuery q = new NonQuery( mConnMgr );
            SaveOneSetting( q, inOptType, inOptRef, v );
            q.Close();
        }

        /// <summary>
        /// Saves the seven column-visibility checkboxes as common options and then all seven
        /// panels, sharing one NonQuery that is closed once at the end.
        /// </summary>
        private void SaveDefaultSettings()
        {
            NonQuery q = new NonQuery( mConnMgr );

            SaveOneSetting( q, 
                            EOptType.eCommon, (int)EOptRef_Common.eAge, 
                            c_ShowAge.Checked );
            
            SaveOneSetting( q, 
                            EOptType.eCommon, (int)EOptRef_Common.eDOB, 
                            c_ShowDOB.Checked );
            
            SaveOneSetting( q, 
                            EOptType.eCommon, (int)EOptRef_Common.eDistance, 
                            c_ShowDistance.Checked );
            
            SaveOneSetting( q, 
                            EOptType.eCommon, (int)EOptRef_Common.eZip, 
                            c_ShowZip.Checked );
            
            SaveOneSetting( q, 
                            EOptType.eCommon, (int)EOptRef_Common.eAppDate, 
                            c_ShowAppDate.Checked );

            SaveOneSetting( q, 
                            EOptType.eCommon, (int)EOptRef_Common.eLastNote, 
                            c_ShowLastNote.Checked );

            SaveOneSetting( q, 
                            EOptType.eCommon, (int)EOptRef_Common.eAssignedHours, 
                            c_ShowAssignedHours.Checked );

            SaveOnePanel( q, 
                          p_Licenses, c_ShowLicenses, 
                          EOptType.eLicense );
            
            SaveOnePanel( q, 
                          p_Fringe, c_ShowFringe, 
                          EOptType.eFringe );
            
            SaveOnePanel( q, 
                          p_Skills, c_ShowSkills, 
                          EOptType.eSkill );
            
            SaveOnePanel( q, 
                          p_Auths, c_ShowAuths, 
                          EOptType.eAuth );
            
            SaveOnePanel( q, 
                          p_Groups, c_ShowGroups, 
                          EOptType.eGroup );
            
            SaveOnePanel( q, 
                          p_Academy, c_ShowAcademy, 
                          EOptType.eAcademy );
            
            SaveOnePanel( q, 
                          p_Receivables, c_ShowReceivables, 
                          EOptType.eReceivable );

            q.Close();
        }

        // These defaults are stored per user.
        private void LoadDefaultSettings()
        {
            EOptRef_Common commonRef;

            mLoading = true;

            string qs = "SELECT * FROM hroptions WHERE FK_Users=@FK_Users";
            Query qlop = new Query( mConnMgr, qs, "hroptions" );
            qlop.AddInputParameter( "@FK_Users", mConnMgr.UserKey );
            DataTable dtop = qlop.Run();
            qlop.Close();

            foreach( DataRow drop in dtop.Rows )
            {
                // Unboxing needs the exact stored type, so OptType is unboxed as byte and only
                // then converted to the enum.
                EOptType opttype = (EOptType)(byte)drop["OptType"];
                // A missing or unreadable Value is treated as false.
                bool bval = Query.ExtractBool( drop, "Value", false );
                switch( opttype )
                {
                    case EOptType.eCommon:
                        // OptRef is stored as a 64-bit value. Common references are unboxed as
                        // long and narrowed to int before becoming an EOptRef_Common.
                        commonRef = (EOptRef_Common)(int)(long)drop["OptRef"];

                        switch( commonRef )
                        {
                            case EOptRef_Common.eAge:
                                c_ShowAge.Checked = bval;
                                break;

                            case EOptRef_Common.eDOB:
                                c_ShowDOB.Checked = bval;
                                break;

                            case EOptRef_Common.eDistance:
                                c_ShowDistance.Checked = bval;
                                break;

                            case EOptRef_Common.eZip:
                                c_ShowZip.Checked = bval;
                                break;

                            case EOptRef_Common.eAppDate:
                                c_ShowAppDate.Checked = bval;
                                break;

                            case EOptRef_Common.eLastNote:
                                c_ShowLastNote.Checked = bval;
                                break;

                            case EOptRef_Common.eAssignedHours:
                                c_ShowAssignedHours.Checked = bval;
                                break;

                            case EOptRef_Common.eLicense:
                                c_ShowLicenses.Checked = bval;
                                break;

                            case EOptRef_Common.eFringe:
                                c_ShowFringe.Checked = bval;
                                break;

                            case EOptRef_Common.eSkill:
                                c_ShowSkills.Checked = bval;
                                break;

                            case EOptRef_Common.eAuth:
                                c_ShowAuths.Checked = bval;
                                break;

                            case EOptRef_Common.eGroup:
                                c_ShowGroups.Checked = bval;
                                break;

                            case EOptRef_Common.eAcademy:
                                c_ShowAcademy.Checked = bval;
                                break;

                            case EOptRef_Common.eReceivable:
                                c_ShowReceivables.Checked = bval;
                                break;
                        }
                        break;

                    default:
                        // For every type other than eCommon, OptRef holds a record key, so it is
                        // turned into a PrimaryKey and matched against the tags of the checkboxes
                        // in the panel for that type.
                        PrimaryKey pk = new PrimaryKey( drop, "OptRef", PrimaryKey.EOwner.eUnknown );
                        switch( opttype )
                        {
                            case EOptType.eAcademy:
                                LoadOneSetting( p_Academy, pk, bval );
                                break;

                            case EOptType.eAuth:
                                LoadOneSetting( p_Auths, pk, bval );
                                break;

                            case EOptType.eFringe:
                                LoadOneSetting( p_Fringe, pk, bval );
                                break;

                            case EOptType.eGroup:
                                LoadOneSetting( p_Groups, pk, bval );
                                break;

                            case EOptType.eLicense:
                                LoadOneSetting( p_Licenses, pk, bval );
                                break;

                            case EOptType.eReceivable:
                                LoadOneSetting( p_Receivables, pk, bval );
                                break;

                            case EOptType.eSkill:
                                LoadOneSetting( p_Skills, pk, bval );
                                break;
                        }
                        break;
                }
            }

            mLoading = false;
        }

        /// <summary>
        /// Sets every checkbox in the panel whose Tag key equals inOptRef, and skips controls with
        /// no Tag. A matching control is cast to CheckBox, so only checkboxes should carry keys in
        /// these panels.
        /// </summary>
        private void LoadOneSetting( Panel inPanel, PrimaryKey inOptRef, bool v )
        {
            foreach( Control ctrl in inPanel.Controls )
            {
                if( ctrl.Tag == null || inOptRef != (PrimaryKey)ctrl.Tag )
                    continue;

                ( (CheckBox)ctrl ).Checked = v;
            }
        }

        /// <summary>
        /// Adds one checkbox per employee group the user can see, either through a permission row
        /// for the user or for the user's division. A group is listed only if its permission flags
        /// include view and its options include the app-manager flag.
        /// </summary>
        private void LoadGroups()
        {
            // Checkboxes start 5 pixels below the panel's show checkbox and are stacked with a
            // 2-pixel gap.
            int xoff = 10,
                yoff = c_ShowGroups.Location.Y + c_ShowGroups.Height + 5;

            string qs = "SELECT DISTINCT empgroups.PK_Index, empgroups.Name, PermFlags, empgroups.Options FROM empgroupperms INNER JOIN empgroups ON empgroupperms.FK_Groups=empgroups.PK_Index " +
                        "WHERE FK_Users=@FK_Users OR FK_Divisions=@FK_Divisions ORDER BY empgroups.Name";
            Query qlegp = new Query( mConnMgr, qs, "empgroupperms" );
            qlegp.AddInputParameter( "@FK_Users", mConnMgr.UserKey );
            qlegp.AddInputParameter( "@FK_Divisions", mConnMgr.GetDivision() );
            DataTable dtegp = qlegp.Run();
            qlegp.Close();

            foreach( DataRow dr in dtegp.Rows )
            {
                if( ( ( (int)dr["PermFlags"] & (int)Groups.EPermFlags.eView ) != 0 ) &&
                    ( ( (int)dr["Options"] & (int)Groups.EOptions.eAppManager ) != 0 ) )
                {
                    CheckBox cb = new CheckBox();
                    cb.Text = dr["Name"] as string;
                    cb.Tag = new PrimaryKey( dr, PrimaryKey.EOwner.eUnknown );

                    cb.Location = new Point( xoff, yoff );
                    cb.AutoSize = true;
                    cb.UseMnemonic = false; // allow ampersands
                    cb.CheckedChanged += new EventHandler( Group_CheckedChanged );

                    p_Groups.Controls.Add( cb );

                    yoff += cb.Height + 2;
                }
            }

            // The full height is kept in Tag so that ResizePanel can open the panel again after
            // collapsing it. For example, a show checkbox at Y 3 and 17 high starts yoff at 25.
            // Two 17-high groups raise it to 63, so the panel is 65 high.
            p_Groups.Height = yoff + 2;
            p_Groups.Tag = p_Groups.Height;
        }

        /// <summary>
        /// Adds one checkbox per non-deprecated receivable whose Options carry the app-manager
        /// flag, ordered by description and laid out like the group panel.
        /// </summary>
        private void LoadReceivables()
        {
            int xoff = 10,
                yoff = c_ShowReceivables.Location.Y + c_ShowReceivables.Height + 5;

            string qs = "SELECT PK_Index, Descr, Options FROM receivables WHERE Deprecated=@Deprecated ORDER BY Descr";
            Query qlr = new Query( mConnMgr, qs, "receivables" );
            qlr.AddInputParameter( "@Deprecated", false );
            DataTable dtr = qlr.Run();
            qlr.Close();

            foreach( DataRow dr in dtr.Rows )
            {
                // Options is read as a 64-bit value, so the int flag is widened and the test is
                // done in long arithmetic.
                if( ( (long)dr["Options"] & (int)Define_Receivables.EOptions.eAppManager ) != 0 )
                {
                    CheckBox cb = new CheckBox();
                    cb.Text = dr["Descr"] as string;
                    cb.Tag = new PrimaryKey( dr, PrimaryKey.EOwner.eUnknown );

                    cb.Location = new Point( xoff, yoff );
                    cb.AutoSize = true;
                    cb.UseMnemonic = false; // allow ampersands
                    cb.CheckedChanged += new EventHandler( Receivable_CheckedChanged );

                    p_Receivables.Controls.Add( cb );

                    yoff += cb.Height + 2;
                }
            }

            // The stored height lets ResizePanel restore the full panel whenever the receivables
            // show checkbox is ticked.
            p_Receivables.Height = yoff + 2;
            p_Receivables.Tag = p_Receivables.Height;
        }

        /// <summary>
        /// Adds one checkbox for every non-deprecated authorization type, ordered by description.
        /// Unlike groups and receivables, there is no flag filter here, so each row gets a
        /// checkbox.
        /// </summary>
        private void LoadAuthorizations()
        {
            int xoff = 10,
                yoff = c_ShowAuths.Location.Y + c_ShowAuths.Height + 5;

            string qs = "SELECT PK_Index, Descr, ReqEmployment, BadgeCode FROM authtypes WHERE Deprecated=@Deprecated ORDER BY Descr";
            Query qlat = new Query( mConnMgr, qs, "authtypes" );
            qlat.AddInputParameter( "@Deprecated", false );
            DataTable dtat = qlat.Run();
            qlat.Close();

            foreach( DataRow dr in dtat.Rows )
            {
                CheckBox cb = new CheckBox();
                cb.Text = dr["Descr"] as string;
                cb.Tag = new PrimaryKey( dr, PrimaryKey.EOwner.eUnknown );

                cb.Location = new Point( xoff, yoff );
                cb.AutoSize = true;
                cb.UseMnemonic = false; // allow ampersands
                cb.CheckedChanged += new EventHandler( Auth_CheckedChanged );

                p_Auths.Controls.Add( cb );

                yoff += cb.Height + 2;
            }

            // As with the other panels, the full height is kept in Tag for ResizePanel, and the
            // panel is collapsed later if its show checkbox is unticked.
            p_Auths.Height = yoff + 2;
            p_Auths.Tag = p_Auths.Height;
        }
    }
}
