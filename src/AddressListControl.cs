/*
 * Edits and saves one address row: it loads values from a data row or starts blank, tracks edits
 * through a dirty flag, and gives the field values to its base class through GetSQLForSave and
 * Setup. The SQL column list and the parameters added in Setup must name the same columns. GetAddr
 * and GetDescr read the controls on the UI thread even when a save or history entry runs on
 * another thread. RecordEvent writes an employee history entry only for addresses linked to
 * employees.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
  public partial class AddressListControl : ItemBaseForm
  {
    #region Delegate definitions
    /// <summary>
    /// Matches GetAddr so Invoke can call it again on the UI thread; the ref parameters come back
    /// through the argument array.
    /// </summary>
    delegate void GetAddrDelegate(ref string outAddr, ref string outCity, ref string outState, ref string outZip,
      ref string outDescr, ref AddressSup.EOptions outOptions);

    delegate string GetDescrDelegate();
    #endregion
    #region Members
    private ConnMgr mConnMgr;
    /// <summary>
    /// Selects the map marker style; employee, contact and site addresses each use a different
    /// style.
    /// </summary>
    private POI.EStyle mPOIStyle;
    #endregion

    #region Constructors and destructors
    public AddressListControl(ConnMgr inConnMgr, POI.EStyle inStyle)
    {
      InitializeComponent();
      MainForm.SetupEditMenu(this);
      mConnMgr = inConnMgr;
      l_Hubzone.Visible = false;
      mPOIStyle = inStyle;

      // Loads the address type list into the description combo before the change handlers are
      // attached, so filling the list does not set the dirty flag.
      LoadTypes(inConnMgr, "addresstypes", tb_Descr, true);
      SetupEvents();
      // Cleared last, after any setup that could have fired a change handler, so a new control
      // starts clean.
      mDirty = false;
    }

    public AddressListControl(System.Data.DataRow inRow, ConnMgr inConnMgr)
      : base(inRow)
    {
      InitializeComponent();
      MainForm.SetupEditMenu(this);
      mConnMgr = inConnMgr;
      mPOIStyle = POI.EStyle.eEmployeeAddr;

      // A contact link takes priority over a site link; with neither key set, the employee style
      // chosen above stays.
      if (inRow.IsNull("FK_Contacts") == false)
        mPOIStyle = POI.EStyle.eContactAddr;
      else if (inRow.IsNull("FK_Sites") == false)
        mPOIStyle = POI.EStyle.eSiteAddr;

      tb_Descr.Text = Query.ExtractString(inRow, "Descr");

      // The green HUBZone label stays visible only when the row's flag is true.
      if (Query.ExtractBool(inRow, "HUBZone", false) == false)
        l_Hubzone.Visible = false;

      tb_Addr.Text = Query.ExtractString(inRow, "Address");
      tb_City.Text = Query.ExtractString(inRow, "City");
      State = Query.ExtractString(inRow, "State");
      tb_Zip.Text = Query.ExtractString(inRow, "Zip");

      // The column holds an Int32 bit set; for example, ePrimary|eBilling ticks Primary and
      // Billing and leaves Mailing clear.
      AddressSup.EOptions lOptions = (AddressSup.EOptions)(Int32)inRow["Options"];
      if (lOptions != AddressSup.EOptions.eNone)
      {
        c_Primary.Checked = (lOptions & AddressSup.EOptions.ePrimary) != 0;
        c_Mailing.Checked = (lOptions & AddressSup.EOptions.eMailing) != 0;
        c_Billing.Checked = (lOptions & AddressSup.EOptions.eBilling) != 0;

        // Billing is disabled for employee addresses, but only when the stored options are not
        // eNone; otherwise the designer's enabled state stays.
        c_Billing.Enabled = (mPOIStyle != POI.EStyle.eEmployeeAddr);
      }

      LoadTypes(inConnMgr, "addresstypes", tb_Descr, false);
      // Handlers are attached only after all fields are filled, so loading the row does not mark
      // the control dirty.
      SetupEvents();
      mDirty = false;
    }

    protected void SetupEvents()
    {

      tb_Descr.TextChanged += new EventHandler(SetDirtyFlag);
      tb_Addr.TextChanged += new EventHandler(SetDirtyFlag);
      tb_City.TextChanged += new EventHandler(SetDirtyFlag);
      t_State.TextChanged += new EventHandler(SetDirtyFlag);
      tb_Zip.TextChanged += new EventHandler(SetDirtyFlag);
      c_Billing.CheckedChanged += new EventHandler(SetDirtyFlag);
      c_Mailing.CheckedChanged += new EventHandler(SetDirtyFlag);
      c_Primary.CheckedChanged += new EventHandler(SetDirtyFlag);

      b_Delete.Click += new EventHandler(HandleDelete);
      b_Confirm.Click += new EventHandler(HandleConfirm);
    }
    #endregion

    /// <summary>
    /// Hidden from designer serialization, so the designer never writes these runtime values into
    /// InitializeComponent.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Address
    {
      get
      {
        // Getters trim surrounding whitespace; setters store the text unchanged.
        return tb_Addr.Text.Trim();
      }
      set
      {
        tb_Addr.Text = value;
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string City
    {
      get
      {
        return tb_City.Text.Trim();
      }
      set
      {
        tb_City.Text = value;
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string State
    {
      get
      {
        return t_State.Text.Trim();
      }
      set
      {
        t_State.Text = value;
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Zip
    {
      get
      {
        return tb_Zip.Text.Trim();
      }
      set
      {
        tb_Zip.Text = value;
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Descr
    {
      get
      {
        return tb_Descr.Text.Trim();
      }
      set
      {
        tb_Descr.Text = value;
      }
    }
    public AddressSup.EOptions Options
    {
      get
      {
        // Starts at 0 and ORs in one flag per ticked box, so with no box ticked the result is 0.
        AddressSup.EOptions lRes = 0;
        if (c_Primary.Checked) lRes |= AddressSup.EOptions.ePrimary;
        if (c_Mailing.Checked) lRes |= AddressSup.EOptions.eMailing;
        if (c_Billing.Checked) lRes |= AddressSup.EOptions.eBilling;
        return lRes;
      }
    }

    private string GetDescr()
    {
      // Control properties must be read on the UI thread, so a call from another thread runs this
      // method again there through Invoke.
      if (InvokeRequired)
      {
        GetDescrDelegate lDelegate = new GetDescrDelegate(GetDescr);
        return (string)Invoke(lDelegate);
      }
      return Descr;
    }

    public override string HistoryName()
    {
      // For example, a description of "Home" gives "Address (Home)".
      return "Address (" + GetDescr() + ")";
    }

    protected override string Table()
    {
      return "addresses";
    }

    protected override string GetSQLForSave()
    {
      return "Address=@Address, City=@City, State=@State, Zip=@Zip, Descr=@Descr, HUBZone=@HUBZone, GPS_Lat=@GPS_Lat, GPS_Lon=@GPS_Lon, Options=@Options";
    }

    private void GetAddr(ref string outAddr, ref string outCity, ref string outState, ref string outZip, ref string outDescr,
      ref AddressSup.EOptions outOptions)
    {
      if (InvokeRequired)
      {
        GetAddrDelegate lDelegate = new GetAddrDelegate(GetAddr);
        // The current ref values are boxed into an array. The invoked call writes its ref results
        // back into that array, so they are copied out afterwards.
        object[] lParms = { outAddr, outCity, outState, outZip, outDescr, outOptions };
        Invoke(lDelegate, lParms);
        outAddr = (string)lParms[0];
        outCity = (string)lParms[1];
        outState = (string)lParms[2];
        outZip = (string)lParms[3];
        outDescr = (string)lParms[4];
        outOptions = (AddressSup.EOptions)lParms[5];
      }
      else
      {
        outAddr = Address;
        outCity = City;
        outState = State;
        outZip = Zip;
        outDescr = Descr;
        outOptions = Options;
      }
    }

    protected override void Setup(NonQuery inQuery)
    {
      string lAddr = "";
      string lCity = "";
      string lState = "";
      string lZip = "";
      string lDescr = "";
      AddressSup.EOptions lOptions = AddressSup.EOptions.eNone;

      GetAddr(ref lAddr, ref lCity, ref lState, ref lZip, ref lDescr, ref lOptions);

      inQuery.AddInputParameter("@Address", lAddr);
      inQuery.AddInputParameter("@City", lCity);
      inQuery.AddInputParameter("@State", lState);
      inQuery.AddInputParameter("@Zip", lZip);
      inQuery.AddInputParameter("@Descr", lDescr);
      // HUBZone and both GPS columns are written as null on every save.
      inQuery.AddInputParameter("@HUBZone", (object)null);
      inQuery.AddInputParameter("@GPS_Lat", (object)null);
      inQuery.AddInputParameter("@GPS_Lon", (object)null);
      // Each name must match a placeholder in GetSQLForSave; Options is saved as the int value of
      // the ticked flags.
      inQuery.AddInputParameter("@Options", (int)lOptions);
    }

    protected override void RecordEvent(bool inDeleted, bool inUpdated, ConnMgr inConnMgr,
      PrimaryKey inLinkKey, ItemBaseForm.ELinkTable inLinkTable)
    {
      // History is kept only for employee addresses.
      if (inLinkTable != ItemBaseForm.ELinkTable.eEmployees)
        return;

      string addr = "";
      string city = "";
      string state = "";
      string zip = "";
      string descr = "";
      AddressSup.EOptions options = AddressSup.EOptions.eNone;

      GetAddr(ref addr, ref city, ref state, ref zip, ref descr, ref options);

      string lText = "";
      if (inDeleted)
        lText = "Deleted ";
      else if (inUpdated)
        lText = "Updated ";
      else
        lText = "Added ";
      // Builds text such as "Updated Address (Home)", a blank line, the street line, then "City,
      // ST 12345" and the options.
      lText += HistoryName();
      lText += "\n\n";
      lText += addr + "\n";
      lText += city + ", " + state + " " + zip;
      lText += "\nOptions: " + options.ToString();
      Employee.RecordEvent(inLinkKey, inConnMgr, Employee.EEvents.eAddressChanged, lText);
    }

    #region Event Handlers
    private void b_Confirm_Click(object sender, EventArgs e)
    {

    }

    private void b_Map_Click(object sender, EventArgs e)
    {
      Map lMap = MainForm.GetMap(mConnMgr);
      // An address not yet saved has no key, so the map gets the raw field text and the marker
      // style; a saved address is looked up by its key.
      if (mKey == null)
        lMap.AddAddress(null, tb_Descr.Text, tb_Addr.Text, tb_City.Text, t_State.Text, tb_Zip.Text, mPOIStyle, true);
      else
        lMap.AddAddress(mKey, true);
    }

    private void img_Icon_Click(object sender, EventArgs e)
    {
      string lString = String.Format("{0}\r\n{1}, {2} {3}", tb_Addr.Text, tb_City.Text, t_State.Text, tb_Zip.Text);
      if (MessageBox.Show(this, "Would you like to place the following text on the clipboard for use in another application?\n\n" + lString,
        "Copy to Clipboard", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        return;
      // Copies only after the user answers Yes; the text is the street line, then a line of city,
      // state and zip.
      Clipboard.SetText(lString);
    }
    #endregion
  }
}
