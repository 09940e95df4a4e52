/*
 * Displays addresses and points of interest on a map inside a form with a toolbar. The
 * MapEmployee, MapSite and MapContract methods look up address keys in the database. Each address
 * goes through AddAddress, which either builds a point from the stored coordinates or geocodes the
 * street address through POI.Create. Every point ends up in the embedded MapControl. Callers that
 * add many points pass false for loading and then draw once with LoadMap, so the map is not
 * redrawn after each point. The toolbar buttons fit all points in view, open the manual address
 * dialog, or remove the most recent point.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
namespace HQ
{
	public class Map : System.Windows.Forms.Form
	{
    /// <summary>
    /// Connection used for every address query here and handed to the map control and the address
    /// dialog.
    /// </summary>
    private ConnMgr mConnMgr;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ToolStripContainer toolStripContainer1;
    private System.Windows.Forms.Panel p_Map;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton b_BestFit;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private MapControl mapControl1;
    private System.Windows.Forms.ToolStripButton b_AddAddress;
    private System.Windows.Forms.ToolStripButton b_DelLastPOI;

		//******************************************************************************************
		public Map(ConnMgr inConnMgr)
		{
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // mapControl1 only exists after InitializeComponent, so setting up the control and sizing it
      // to the panel must come after that call.
      mConnMgr = inConnMgr;
      this.mapControl1.Setup(mConnMgr);
      this.mapControl1.ParentSizeChanged();
    }

    //******************************************************************************************
    private void mapControl1_BestFitChanged(bool inUseBestFit)
    {
      // Keeps the toolbar button's checked state in step with the best-fit flag it is given.
      this.b_BestFit.Checked = inUseBestFit;
    }

    //******************************************************************************************
    public bool MapEmployee(PrimaryKey inKey)
    {
      // Only the address keys are read here; AddAddress runs its own query for each key to fetch
      // the details.
      string queryStr = "SELECT PK_Index FROM addresses WHERE FK_Employees=@FK_Employees";
      Query query = new Query(mConnMgr, queryStr, "addresses", false);
      query.AddInputParameter("@FK_Employees", inKey);
      DataTable dataTable = query.Run();
      query.Close();
      // Returns false without touching the map when the employee has no addresses.
      if (dataTable.Rows.Count == 0)
        return false;

      foreach (DataRow dataRow in dataTable.Rows)
      {
        PrimaryKey key = new PrimaryKey(dataRow, PrimaryKey.EOwner.eUnknown);
        // Each address is added without loading, and the map is drawn once after the loop.
        this.AddAddress(key, false);
      }
      this.mapControl1.LoadMap();
      return true;
    }

    //******************************************************************************************
    public bool MapSite(PrimaryKey inKey)
    {
      // Same flow as MapEmployee, but selects addresses by site key.
      string queryStr = "SELECT PK_Index FROM addresses WHERE FK_Sites=@FK_Sites";
      Query query = new Query(mConnMgr, queryStr, "addresses", false);
      query.AddInputParameter("@FK_Sites", inKey);
      DataTable dataTable = query.Run();
      query.Close();
      if (dataTable.Rows.Count == 0)
        return false;

      foreach (DataRow dataRow in dataTable.Rows)
      {
        PrimaryKey key = new PrimaryKey(dataRow, PrimaryKey.EOwner.eUnknown);
        this.AddAddress(key, false);
      }
      this.mapControl1.LoadMap();
      return true;
    }

    //******************************************************************************************
    public bool MapContract(PrimaryKey inKey)
    {
      // Contracts reach addresses through their sites, so only addresses of sites that belong to
      // the contract are returned.
      string queryStr = "SELECT addresses.PK_Index FROM addresses " +
                          "LEFT JOIN sites ON addresses.FK_Sites=sites.PK_Index " +
                         "WHERE sites.FK_Contracts=@FK_Contracts";
      Query query = new Query(mConnMgr, queryStr, "addresses", false);
      query.AddInputParameter("@FK_Contracts", inKey);
      DataTable dataTable = query.Run();
      query.Close();
      if (dataTable.Rows.Count == 0)
        return false;

      foreach (DataRow dataRow in dataTable.Rows)
      {
        PrimaryKey key = new PrimaryKey(dataRow, PrimaryKey.EOwner.eUnknown);
        this.AddAddress(key, false);
      }
      this.mapControl1.LoadMap();
      return true;
    }

    //******************************************************************************************
    public POI AddAddress(PrimaryKey inAddrKey, bool inLoadNow,
                          POI.EStyle inPrefStyle = POI.EStyle.eUnknown)
    {
      // The left joins keep the address row when it has no employee, contact or site, and the
      // owner name columns then come back null.
      string queryStr = "SELECT Descr, GPS_Lat, GPS_Lon, Address, City, State, Zip, addresses.FK_Employees, addresses.FK_Contacts, addresses.FK_Sites,employees.LastName, employees.FirstName,contacts.FName, contacts.LName, contacts.Title,sites.Name " +
                          "FROM addresses " +
                          "LEFT JOIN employees ON addresses.FK_Employees=employees.PK_Index " +
                          "LEFT JOIN contacts ON addresses.FK_Contacts=contacts.PK_Index " +
                          "LEFT JOIN sites ON addresses.FK_Sites=sites.PK_Index " +
                         "WHERE addresses." + PrimaryKey.WhereClause;
      Query query = new Query(mConnMgr, queryStr, "addresses", false);
      // The key adds its own parameters to fill the WHERE clause built from
      // PrimaryKey.WhereClause.
      inAddrKey.AddWhereParms(query);
      DataTable dataTable = query.Run();
      query.Close();
      if (dataTable.Rows.Count == 0)
        return null;    // no address found

      // Only the first matching row is used.
      DataRow dataRow = dataTable.Rows[0];

      POI.EStyle prefStyle = inPrefStyle;
      string descr = dataRow["Descr"] as string;

      // Owners are checked in order: employee, then site, then contact. An address that has both
      // an employee and a site is labelled as the employee's, as "First Last (Descr)". A zero key
      // counts as no owner.
      if (!dataRow.IsNull("FK_Employees") && ((long)dataRow["FK_Employees"]) != 0)
      {
        // A style passed in by the caller always wins over the style implied by the owner.
        if (prefStyle == POI.EStyle.eUnknown)
          prefStyle = POI.EStyle.eEmployeeAddr;
        descr = string.Format("{0} {1} ({2})",dataRow["FirstName"], dataRow["LastName"], descr);
      }
      else if (!dataRow.IsNull("FK_Sites") && ((long)dataRow["FK_Sites"]) != 0)
      {
        if (prefStyle == POI.EStyle.eUnknown)
          prefStyle = POI.EStyle.eSiteAddr;
        string addrDescr = dataRow["Descr"] as string;
        descr = dataRow["Name"] as string;
        // The address description is added in parentheses only when it is non-empty and differs
        // from the site name. For example, site "Main Plant" with description "Dock" gives "Main
        // Plant (Dock)". If the description is also "Main Plant", the label stays "Main Plant".
        if (addrDescr.Length != 0 && string.Compare(addrDescr, descr) != 0)
          descr = string.Format("{0} ({1})", descr, addrDescr);
      }
      else if (!dataRow.IsNull("FK_Contacts"))
      {
        if (prefStyle == POI.EStyle.eUnknown)
          prefStyle = POI.EStyle.eContactAddr;
        // A contact with no last name is labelled by title instead, as "Title (Descr)".
        if((dataRow["LName"] as string).Length != 0)
          descr = string.Format("{0} {1} ({2})",dataRow["FName"],dataRow["LName"], descr);
        else
          descr = string.Format("{0} ({1})", dataRow["Title"], descr);
      }
      // With no style from the caller and no owner found, the point falls back to the
      // employee-address style.
      if (prefStyle == POI.EStyle.eUnknown)
        prefStyle = POI.EStyle.eEmployeeAddr;

      // A null latitude means the address has no stored coordinates, so the point is built from
      // the street address through POI.Create.
      if (dataRow.IsNull("GPS_Lat"))
      {
        List<POI> idList = POI.Create(inAddrKey, descr, dataRow["Address"] as string,
                                      dataRow["City"] as string, dataRow["State"] as string,
                                      dataRow["Zip"] as string, prefStyle, true, mConnMgr);
        if (idList == null)
          return null;  // unrecognized or unavailable address

        // All candidates are added before the count is checked, so an ambiguous address still puts
        // every match on the map.
        foreach (POI p in idList)
          this.AddPOI(p, false);

        if (inLoadNow)
          this.LoadMap();

        if (idList.Count > 1)
          return null;  // ambiguous address - user needs to choose

        return idList[0];
      }

      // Stored coordinates skip geocoding; GPS_Lon is assumed to be present whenever GPS_Lat is.
      POI poi = new POI(inAddrKey, descr, (double)dataRow["GPS_Lat"], (double)dataRow["GPS_Lon"],
                        prefStyle);
      this.AddPOI(poi, inLoadNow);
      return poi;
    }

    //******************************************************************************************
    public POI AddAddress(PrimaryKey inAddrKey, string inName, string inAddress, string inCity,
                 string inState, string inZip, POI.EStyle inStyle, bool inLoadNow)
    {
      // Unlike the row-based overload, this call passes false and no connection manager to
      // POI.Create. The result is handled the same way: null for no match, null for several
      // matches, or the single point.
      List<POI> idList = POI.Create(inAddrKey, inName, inAddress, inCity, inState, inZip,
                                    inStyle, false, null);
      if (idList == null)
        return null;  // unrecognized or unavailable address

      foreach (POI p in idList)
        this.AddPOI(p, false);

      if (inLoadNow)
        this.LoadMap();

      if (idList.Count > 1)
        return null;  // ambiguous address - user needs to choose

      return idList[0];

    }

    //******************************************************************************************
    public void Add(List<POI> inPOIs, bool inLoadNow)
    {
      // Points are added one at a time without loading, and the map is drawn once at the end if
      // requested.
      foreach (POI p in inPOIs)
        this.AddPOI(p, false);

      if (inLoadNow)
        this.LoadMap();
    }

    //******************************************************************************************
    public POI AddPOI(PrimaryKey inAddrKey, string inName, double inLat, double inLon,
                      POI.EStyle inStyle, bool inLoadNow)
    {
      // Builds a point from known coordinates without any lookup and returns it to the caller.
      POI poi = new POI(inAddrKey, inName, inLat, inLon, inStyle);
      this.AddPOI(poi, inLoadNow);
      return poi;
    }

    //******************************************************************************************
    public void AddPOI(POI inPOI, bool inLoadNow)
    {
      // Every add path ends here; inLoadNow decides whether the control redraws right away.
      this.mapControl1.Add(inPOI, inLoadNow);
    }

    //******************************************************************************************
    public void LoadMap()
    {
      this.mapControl1.LoadMap();
    }

    //******************************************************************************************
    private void b_BestFit_Click(object sender, System.EventArgs e)
    {
      // Recomputes the view to fit the points currently on the map.
      this.mapControl1.BestFit();
    }

    //******************************************************************************************
    private void Map_ResizeEnd(object sender, System.EventArgs e)
    {
      // ResizeEnd fires once the user finishes resizing, not at each intermediate size, so the map
      // is resized once per drag.
      this.mapControl1.ParentSizeChanged();
    }

    //******************************************************************************************
    private void b_AddAddress_Click(object sender, System.EventArgs e)
    {
      // Modal dialog; it adds its address by reaching a Map form through MainForm.GetMap rather
      // than through this instance.
      MapAddress mapAddress = new MapAddress(mConnMgr);
      mapAddress.ShowDialog(this);
    }


    //******************************************************************************************
    private void b_DelLastPOI_Click(object sender, System.EventArgs e)
    {
      // Removes the most recently added point from the map.
      this.mapControl1.DeleteLastPOI(true);
    }

    /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only on explicit disposal are the designer components released; base disposal runs
			// in both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		//******************************************************************************************
		private void InitializeComponent()
		{
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Map));
      this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
      this.p_Map = new System.Windows.Forms.Panel();
      this.mapControl1 = new HQ.MapControl();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.b_BestFit = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.b_AddAddress = new System.Windows.Forms.ToolStripButton();
      this.b_DelLastPOI = new System.Windows.Forms.ToolStripButton();
      this.toolStripContainer1.ContentPanel.SuspendLayout();
      this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
      this.toolStripContainer1.SuspendLayout();
      this.p_Map.SuspendLayout();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStripContainer1
      // 
      resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
      // 
      // toolStripContainer1.BottomToolStripPanel
      // 
      resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
      // 
      // toolStripContainer1.ContentPanel
      // 
      resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
      this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Map);
      // 
      // toolStripContainer1.LeftToolStripPanel
      // 
      resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
      this.toolStripContainer1.Name = "toolStripContainer1";
      // 
      // toolStripContainer1.RightToolStripPanel
      // 
      resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
      // 
      // toolStripContainer1.TopToolStripPanel
      // 
      resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
      this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
      // 
      // p_Map
      // 
      resources.ApplyResources(this.p_Map, "p_Map");
      this.p_Map.Controls.Add(this.mapControl1);
      this.p_Map.Name = "p_Map";
      // 
      // mapControl1
      // 
      resources.ApplyResources(this.mapControl1, "mapControl1");
      this.mapControl1.Name = "mapControl1";
      this.mapControl1.ReadyToLoad = false;
      // 
      // toolStrip1
      // 
      resources.ApplyResources(this.toolStrip1, "toolStrip1");
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_BestFit,
            this.toolStripSeparator1,
            this.b_AddAddress,
            this.b_DelLastPOI});
      this.toolStrip1.Name = "toolStrip1";
      // 
      // b_BestFit
      // 
      resources.ApplyResources(this.b_BestFit, "b_BestFit");
      this.b_BestFit.Checked = true;
      this.b_BestFit.CheckState = System.Windows.Forms.CheckState.Checked;
      this.b_BestFit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.b_BestFit.Name = "b_BestFit";
      this.b_BestFit.Click += new System.EventHandler(this.b_BestFit_Click);
      // 
      // toolStripSeparator1
      // 
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      // 
      // b_AddAddress
      // 
      resources.ApplyResources(this.b_AddAddress, "b_AddAddress");
      this.b_AddAddress.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.b_AddAddress.Name = "b_AddAddress";
      this.b_AddAddress.Click += new System.EventHandler(this.b_AddAddress_Click);
      // 
      // b_DelLastPOI
      // 
      resources.ApplyResources(this.b_DelLastPOI, "b_DelLastPOI");
      this.b_DelLastPOI.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.b_DelLastPOI.Name = "b_DelLastPOI";
      this.b_DelLastPOI.Click += new System.EventHandler(this.b_DelLastPOI_Click);
      // 
      // Map
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.toolStripContainer1);
      this.Name = "Map";
      this.ResizeEnd += new System.EventHandler(this.Map_ResizeEnd);
      this.toolStripContainer1.ContentPanel.ResumeLayout(false);
      this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
      this.toolStripContainer1.TopToolStripPanel.PerformLayout();
      this.toolStripContainer1.ResumeLayout(false);
      this.toolStripContainer1.PerformLayout();
      this.p_Map.ResumeLayout(false);
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.ResumeLayout(false);

		}
		#endregion
  }
}
