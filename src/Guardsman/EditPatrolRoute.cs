/*
 * A modal WinForms dialog that creates or edits one row of the gm_routes table. One constructor
 * prepares a new route from a given type and owner. The other loads an existing row by key and
 * fills the controls. Both call Setup first and SetupForRoute last, which shows only the option
 * panels for the route type and trims the form height. Saving builds an INSERT when mRouteKey is
 * null and an UPDATE otherwise, fills the parameters from the controls, and keeps the key that Run
 * returns.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Guardsman {
  public class EditPatrolRoute : Form {
    protected ConnMgr         mConnMgr;
    /// <summary>
    /// Null for a new route until the first save, which is what makes b_Save_Click choose INSERT.
    /// </summary>
    protected PrimaryKey      mRouteKey;
    protected Options.EPatrolRouteType mRouteType;
    protected PrimaryKey.EOwner        mOwner;
    protected PrimaryKey      mOwnerKey;
    private System.ComponentModel.IContainer components;
    private Label label1;
    private TextBox t_Name;
    private CheckBox c_Active;
    private CheckBox c_Required;
    private Button b_Save;
    private Button b_Cancel;
    private Panel p_ContentHolder;
    private Panel p_GenRouteOptions;
    private Panel p_LineRoute;
    private TextBox t_Count;
    private Label label14;
    private Label label12;
    private TextBox t_Freq;
    private Label label13;
    private Label label10;
    private TextBox t_Delay;
    private Label label11;
    private Label label8;
    private TextBox t_InitialDelay;
    private Label label9;
    private Label label6;
    private TextBox t_MaxDur;
    private Label label7;
    private Label label4;
    private TextBox t_MinDur;
    private Label label5;
    private CheckBox c_AllTagsReq;
    private CheckBox c_NotifyMissed;
    private CheckBox c_NotifyCompletion;
    private Label label3;
    private TextBox t_RouteDist;
    private Label label2;
    private Panel p_GenBorderOptions;
    private CheckBox c_NotifyExit;
    private CheckBox c_NotifyEntry;
    private Label label23;
    private TextBox t_BorderDist;
    private Label label24;

    /// <summary>
    /// Must run before anything else in both constructors, because InitializeComponent creates the
    /// controls that later steps read and write.
    /// </summary>
    private void Setup(ConnMgr inConnMgr) {
      InitializeComponent();

      // Each numeric text box gets a DigitFilter here; these are the same boxes whose text
      // b_Save_Click passes to int.Parse.
      new DigitFilter(t_BorderDist);
      new DigitFilter(t_Count);
      new DigitFilter(t_Delay);
      new DigitFilter(t_Freq);
      new DigitFilter(t_InitialDelay);
      new DigitFilter(t_MaxDur);
      new DigitFilter(t_MinDur);
      new DigitFilter(t_RouteDist);

      mConnMgr = inConnMgr;
    }

    /// <summary>
    /// New-route path: mRouteKey stays null, so the check boxes keep their designer defaults and
    /// the text boxes start empty.
    /// </summary>
    public EditPatrolRoute(ConnMgr                   inConnMgr, 
                           Options.EPatrolRouteType  inRouteType,
                           PrimaryKey.EOwner         inOwner,
                           PrimaryKey                inOwnerKey) {
      Setup(inConnMgr);

      mRouteType       = inRouteType;
      mOwner           = inOwner;
      mOwnerKey        = inOwnerKey;
      SetupForRoute();
    }

    /// <summary>
    /// Edit path: the route type, owner and owner key come from the stored row rather than from the
    /// caller.
    /// </summary>
    public EditPatrolRoute(ConnMgr   inConnMgr,
                           PrimaryKey inRouteKey) {
      Setup(inConnMgr);

      mRouteKey = inRouteKey;
      LoadData();
    }

    public string RouteName {
      get {
        return t_Name.Text;
      }
    }

    /// <summary>
    /// After a save this holds the key returned by the query, so a caller can read the new route's
    /// key once the dialog closes with OK.
    /// </summary>
    public PrimaryKey RouteKey {
      get {
        return mRouteKey;
      }
    }

    public Options.EPatrolRouteType RouteType {
      get {
        return mRouteType;
      }
    }

    /// <summary>
    /// Combines the seven check boxes into one flag mask; with only Active and Required ticked it
    /// returns eActive | eRequired. Boxes on hidden panels still count, and five of them start
    /// ticked by the designer.
    /// </summary>
    public Options.EPatrolRouteOptions Options {
      get {
        // Inside this class, the name Options used in an expression means this property, so enum
        // values are reached through the full namespace.
        Options.EPatrolRouteOptions options = HQ.Guardsman.Options.EPatrolRouteOptions.eNone;

        if (c_Active.Checked) {
          options |= HQ.Guardsman.Options.EPatrolRouteOptions.eActive;
        }

        if (c_Required.Checked) {
          options |= HQ.Guardsman.Options.EPatrolRouteOptions.eRequired;
        }

        if (c_AllTagsReq.Checked) {
          options |= HQ.Guardsman.Options.EPatrolRouteOptions.eAllTagsRequired;
        }

        if (c_NotifyCompletion.Checked) {
          options |= HQ.Guardsman.Options.EPatrolRouteOptions.eNotifyOnCompletion;
        }

        if (c_NotifyEntry.Checked) {
          options |= HQ.Guardsman.Options.EPatrolRouteOptions.eNotifyOnEnter;
        }

        if (c_NotifyExit.Checked) {
          options |= HQ.Guardsman.Options.EPatrolRouteOptions.eNotifyOnLeave;
        }

        if (c_NotifyMissed.Checked) {
          options |= HQ.Guardsman.Options.EPatrolRouteOptions.eNotifyWhenMissed;
        }

        return options;
      }
    }

    /// <summary>
    /// mRouteType must be one of the five listed types; otherwise panel stays null when it is read.
    /// </summary>
    private void SetupForRoute() {
      Panel panel = null;

      // The first switch places the base panel at the top of p_ContentHolder: general route
      // options for line and tag routes, border options for the three border shapes.
      switch (mRouteType) {
        case HQ.Guardsman.Options.EPatrolRouteType.eLineRoute:
        case HQ.Guardsman.Options.EPatrolRouteType.eTagRoute:
          p_GenRouteOptions.Location = new Point(0, 0);
          p_GenRouteOptions.Visible = true;

          panel = p_GenRouteOptions;
          break;

        case HQ.Guardsman.Options.EPatrolRouteType.eCircleBorder:
        case HQ.Guardsman.Options.EPatrolRouteType.eRectBorder:
        case HQ.Guardsman.Options.EPatrolRouteType.ePolyBorder:
          p_GenBorderOptions.Location = new Point(0, 0);
          p_GenBorderOptions.Visible = true;

          panel = p_GenBorderOptions;
          break;
      }

      // Only line routes stack an extra panel, placed directly under the base panel; the other
      // types keep the base panel as the last one shown.
      switch (mRouteType) {
        case HQ.Guardsman.Options.EPatrolRouteType.eLineRoute:
          p_LineRoute.Location = new Point(0, panel.Location.Y + panel.Height);
          p_LineRoute.Visible = true;

          panel = p_LineRoute;
          break;

        case HQ.Guardsman.Options.EPatrolRouteType.eTagRoute:
          break;

        case HQ.Guardsman.Options.EPatrolRouteType.eCircleBorder:
          break;

        case HQ.Guardsman.Options.EPatrolRouteType.eRectBorder:
          break;

        case HQ.Guardsman.Options.EPatrolRouteType.ePolyBorder:
          break;
      }

      // Shrinks the form by the empty space below the last visible panel. For example, a 300-pixel
      // content holder whose last panel ends at 180 makes the form 120 pixels shorter. This must
      // run exactly once per form.
      this.Height = this.Height - (p_ContentHolder.Height - (panel.Location.Y + panel.Height));
    }

    private void LoadData() {
      String    stmt = "SELECT * FROM gm_routes WHERE " + PrimaryKey.WhereClause;
      Query     qry = new Query(mConnMgr, stmt, "gm_routes", false);
      DataTable tbl;
      DataRow   row;

      // The key supplies the values for the parameters named in PrimaryKey.WhereClause.
      mRouteKey.AddWhereParms(qry);
      tbl = qry.Run();
      qry.Close();

      // Assumes the key matched at least one row; an empty table throws here.
      row = tbl.Rows[0];

      mRouteKey  = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);

      // Unboxes through int, so these columns must hold 32-bit integers.
      mRouteType = (Options.EPatrolRouteType) ((int) row["RouteType"]);
      mOwnerKey  = new PrimaryKey(row, "OwnerKey", PrimaryKey.EOwner.eUnknown);
      mOwner     = (PrimaryKey.EOwner) ((int) row["Owner"]);

      Options.EPatrolRouteOptions opts = (Options.EPatrolRouteOptions) ((int) row["Options"]);

      c_Active.Checked           = ((opts & HQ.Guardsman.Options.EPatrolRouteOptions.eActive              ) != 0);
      c_Required.Checked         = ((opts & HQ.Guardsman.Options.EPatrolRouteOptions.eRequired            ) != 0);
      c_AllTagsReq.Checked       = ((opts & HQ.Guardsman.Options.EPatrolRouteOptions.eAllTagsRequired     ) != 0);
      c_NotifyCompletion.Checked = ((opts & HQ.Guardsman.Options.EPatrolRouteOptions.eNotifyOnCompletion  ) != 0);
      c_NotifyEntry.Checked      = ((opts & HQ.Guardsman.Options.EPatrolRouteOptions.eNotifyOnEnter       ) != 0);
      c_NotifyExit.Checked       = ((opts & HQ.Guardsman.Options.EPatrolRouteOptions.eNotifyOnLeave       ) != 0);
      c_NotifyMissed.Checked     = ((opts & HQ.Guardsman.Options.EPatrolRouteOptions.eNotifyWhenMissed    ) != 0);

      // A database NULL becomes an empty box, and saving turns an empty box back into NULL, so
      // missing values survive a load and save unchanged. A stored 5 shows as "5".
      Func<string,string> num = (field) => {
        if (row.IsNull(field)) {
          return "";
        }

        return ((int) row[field]).ToString();
      };

      // as string gives null for DBNull, which TextBox.Text shows as empty.
      t_Name.Text           = row["Name"] as string;
      t_MinDur.Text         = num("PatrolMinDur");
      t_MaxDur.Text         = num("PatrolMaxDur");
      t_InitialDelay.Text   = num("PatrolInitialDelay");
      t_Delay.Text          = num("PatrolInterDelay");
      t_Freq.Text           = num("PatrolFreq");
      t_Count.Text          = num("PatrolCount");
      t_RouteDist.Text      = num("DistFromRoute");
      t_BorderDist.Text     = num("DistFromBorder");

      // Layout has to wait until the row has supplied mRouteType.
      SetupForRoute();
    }

    private void b_Save_Click(object sender, EventArgs e) {
      // An empty box is sent as a null parameter, cast to PrimaryKey to pick that overload.
      // Otherwise the text is parsed, so "15" becomes 15, and text that int.Parse rejects throws
      // FormatException.
      Action<NonQuery,String,TextBox> setNum = (qq, field, control) => {
        if (control.Text.Length == 0) {
          qq.AddInputParameter(field, (PrimaryKey) null);
        }
        else {
          qq.AddInputParameter(field, int.Parse(control.Text));
        }
      };

      // A null key means this dialog has not yet stored the route, so the statement inserts.
      String    stmt = (mRouteKey == null ? "INSERT" : "UPDATE");

      stmt += " gm_routes SET Name=@Name, Options=@Options, Owner=@Owner, OwnerKey=@OwnerKey," +
                             "PatrolMinDur=@PatrolMinDur, PatrolMaxDur=@PatrolMaxDur," +
                             "PatrolInitialDelay=@PatrolInitialDelay, PatrolFreq=@PatrolFreq," +
                             "PatrolInterDelay=@PatrolInterDelay, PatrolCount=@PatrolCount," +
                             "DistFromRoute=@DistFromRoute, DistFromBorder=@DistFromBorder";

      NonQuery  qry = new NonQuery(mConnMgr, stmt);

      qry.AddInputParameter("@Name",                 RouteName);
      qry.AddInputParameter("@Options",              (int) Options);
      qry.AddInputParameter("@Owner",                (int) mOwner);
      qry.AddInputParameter("@OwnerKey",             mOwnerKey);
      setNum(qry,    "@PatrolMinDur",                t_MinDur);
      setNum(qry,    "@PatrolMaxDur",                t_MaxDur);
      setNum(qry,    "@PatrolInitialDelay",          t_InitialDelay);
      setNum(qry,    "@PatrolInterDelay",            t_Delay);
      setNum(qry,    "@PatrolFreq",                  t_Freq);
      setNum(qry,    "@PatrolCount",                 t_Count);
      setNum(qry,    "@DistFromRoute",               t_RouteDist);
      setNum(qry,    "@DistFromBorder",              t_BorderDist);

      // Run gets the current key (null for a new route), and the key it returns replaces mRouteKey
      // for RouteKey.
      mRouteKey = qry.Run(mRouteKey);
      qry.Close();

      // OK lets the caller tell a save from the Cancel button, whose DialogResult is Cancel.
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    /// <summary>
    /// Releases the designer container along with the form.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Sizes and text come from the form's resources. Active, Required, AllTagsReq,
    /// NotifyCompletion, NotifyMissed and NotifyExit start checked, and NotifyEntry does not.
    /// c_Required sits inside p_GenRouteOptions, while c_Active sits on the form itself.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditPatrolRoute));
      label1 = new Label();
      t_Name = new TextBox();
      c_Active = new CheckBox();
      c_Required = new CheckBox();
      b_Save = new Button();
      b_Cancel = new Button();
      p_ContentHolder = new Panel();
      p_GenBorderOptions = new Panel();
      this.label23 = new System.Windows.Forms.Label();
      this.t_BorderDist = new System.Windows.Forms.TextBox();
      this.label24 = new System.Windows.Forms.Label();
      this.c_NotifyExit = new System.Windows.Forms.CheckBox();
      this.c_NotifyEntry = new System.Windows.Forms.CheckBox();
      p_LineRoute = new Panel();
      this.label3 = new System.Windows.Forms.Label();
      this.t_RouteDist = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      p_GenRouteOptions = new Panel();
      this.t_Count = new System.Windows.Forms.TextBox();
      this.label14 = new System.Windows.Forms.Label();
      this.label12 = new System.Windows.Forms.Label();
      this.t_Freq = new System.Windows.Forms.TextBox();
      this.label13 = new System.Windows.Forms.Label();
      this.label10 = new System.Windows.Forms.Label();
      this.t_Delay = new System.Windows.Forms.TextBox();
      this.label11 = new System.Windows.Forms.Label();
      this.label8 = new System.Windows.Forms.Label();
      this.t_InitialDelay = new System.Windows.Forms.TextBox();
      this.label9 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.t_MaxDur = new System.Windows.Forms.TextBox();
      this.label7 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.t_MinDur = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.c_NotifyMissed = new System.Windows.Forms.CheckBox();
      this.c_NotifyCompletion = new System.Windows.Forms.CheckBox();
      this.c_AllTagsReq = new System.Windows.Forms.CheckBox();
      p_ContentHolder.SuspendLayout();
      p_GenBorderOptions.SuspendLayout();
      p_LineRoute.SuspendLayout();
      p_GenRouteOptions.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      // 
      // t_Name
      // 
      resources.ApplyResources(t_Name, "t_Name");
      t_Name.Name = "t_Name";
      // 
      // c_Active
      // 
      resources.ApplyResources(c_Active, "c_Active");
      c_Active.Checked = true;
      c_Active.CheckState = System.Windows.Forms.CheckState.Checked;
      c_Active.Name = "c_Active";
      c_Active.UseVisualStyleBackColor = true;
      // 
      // c_Required
      // 
      resources.ApplyResources(c_Required, "c_Required");
      c_Required.Checked = true;
      c_Required.CheckState = System.Windows.Forms.CheckState.Checked;
      c_Required.Name = "c_Required";
      c_Required.UseVisualStyleBackColor = true;
      // 
      // b_Save
      // 
      resources.ApplyResources(b_Save, "b_Save");
      b_Save.Name = "b_Save";
      b_Save.UseVisualStyleBackColor = true;
      b_Save.Click += new System.EventHandler(this.b_Save_Click);
      // 
      // b_Cancel
      // 
      resources.ApplyResources(b_Cancel, "b_Cancel");
      b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      b_Cancel.Name = "b_Cancel";
      b_Cancel.UseVisualStyleBackColor = true;
      // 
      // p_ContentHolder
      // 
      resources.ApplyResources(p_ContentHolder, "p_ContentHolder");
      p_ContentHolder.Controls.Add(p_GenBorderOptions);
      p_ContentHolder.Controls.Add(p_LineRoute);
      p_ContentHolder.Controls.Add(p_GenRouteOptions);
      p_ContentHolder.Name = "p_ContentHolder";
      // 
      // p_GenBorderOptions
      // 
      resources.ApplyResources(p_GenBorderOptions, "p_GenBorderOptions");
      p_GenBorderOptions.Controls.Add(this.label23);
      p_GenBorderOptions.Controls.Add(this.t_BorderDist);
      p_GenBorderOptions.Controls.Add(this.label24);
      p_GenBorderOptions.Controls.Add(this.c_NotifyExit);
      p_GenBorderOptions.Controls.Add(this.c_NotifyEntry);
      p_GenBorderOptions.Name = "p_GenBorderOptions";
      // 
      // label23
      // 
      resources.ApplyResources(this.label23, "label23");
      this.label23.Name = "label23";
      // 
      // t_BorderDist
      // 
      resources.ApplyResources(this.t_BorderDist, "t_BorderDist");
      this.t_BorderDist.Name = "t_BorderDist";
      // 
      // label24
      // 
      resources.ApplyResources(this.label24, "label24");
      this.label24.Name = "label24";
      // 
      // c_NotifyExit
      // 
      resources.ApplyResources(this.c_NotifyExit, "c_NotifyExit");
      this.c_NotifyExit.Checked = true;
      this.c_NotifyExit.CheckState = System.Windows.Forms.CheckState.Checked;
      this.c_NotifyExit.Name = "c_NotifyExit";
      this.c_NotifyExit.UseVisualStyleBackColor = true;
      // 
      // c_NotifyEntry
      // 
      resources.ApplyResources(this.c_NotifyEntry, "c_NotifyEntry");
      this.c_NotifyEntry.Name = "c_NotifyEntry";
      this.c_NotifyEntry.UseVisualStyleBackColor = true;
      // 
      // p_LineRoute
      // 
      resources.ApplyResources(p_LineRoute, "p_LineRoute");
      p_LineRoute.Controls.Add(this.label3);
      p_LineRoute.Controls.Add(this.t_RouteDist);
      p_LineRoute.Controls.Add(this.label2);
      p_LineRoute.Name = "p_LineRoute";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // t_RouteDist
      // 
      resources.ApplyResources(this.t_RouteDist, "t_RouteDist");
      this.t_RouteDist.Name = "t_RouteDist";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // p_GenRouteOptions
      // 
      resources.ApplyResources(p_GenRouteOptions, "p_GenRouteOptions");
      p_GenRouteOptions.Controls.Add(this.t_Count);
      p_GenRouteOptions.Controls.Add(this.label14);
      p_GenRouteOptions.Controls.Add(this.label12);
      p_GenRouteOptions.Controls.Add(this.t_Freq);
      p_GenRouteOptions.Controls.Add(this.label13);
      p_GenRouteOptions.Controls.Add(this.label10);
      p_GenRouteOptions.Controls.Add(this.t_Delay);
      p_GenRouteOptions.Controls.Add(this.label11);
      p_GenRouteOptions.Controls.Add(this.label8);
      p_GenRouteOptions.Controls.Add(this.t_InitialDelay);
      p_GenRouteOptions.Controls.Add(this.label9);
      p_GenRouteOptions.Controls.Add(this.label6);
      p_GenRouteOptions.Controls.Add(this.t_MaxDur);
      p_GenRouteOptions.Controls.Add(this.label7);
      p_GenRouteOptions.Controls.Add(this.label4);
      p_GenRouteOptions.Controls.Add(this.t_MinDur);
      p_GenRouteOptions.Controls.Add(this.label5);
      p_GenRouteOptions.Controls.Add(this.c_NotifyMissed);
      p_GenRouteOptions.Controls.Add(this.c_NotifyCompletion);
      p_GenRouteOptions.Controls.Add(this.c_AllTagsReq);
      p_GenRouteOptions.Controls.Add(this.c_Required);
      p_GenRouteOptions.Name = "p_GenRouteOptions";
      // 
      // t_Count
      // 
      resources.ApplyResources(this.t_Count, "t_Count");
      this.t_Count.Name = "t_Count";
      // 
      // label14
      // 
      resources.ApplyResources(this.label14, "label14");
      this.label14.Name = "label14";
      // 
      // label12
      // 
      resources.ApplyResources(this.label12, "label12");
      this.label12.Name = "label12";
      // 
      // t_Freq
      // 
      resources.ApplyResources(this.t_Freq, "t_Freq");
      this.t_Freq.Name = "t_Freq";
      // 
      // label13
      // 
      resources.ApplyResources(this.label13, "label13");
      this.label13.Name = "label13";
      // 
      // label10
      // 
      resources.ApplyResources(this.label10, "label10");
      this.label10.Name = "label10";
      // 
      // t_Delay
      // 
      resources.ApplyResources(this.t_Delay, "t_Delay");
      this.t_Delay.Name = "t_Delay";
      // 
      // label11
      // 
      resources.ApplyResources(this.label11, "label11");
      this.label11.Name = "label11";
      // 
      // label8
      // 
      resources.ApplyResources(this.label8, "label8");
      this.label8.Name = "label8";
      // 
      // t_InitialDelay
      // 
      resources.ApplyResources(this.t_InitialDelay, "t_InitialDelay");
      this.t_InitialDelay.Name = "t_InitialDelay";
      // 
      // label9
      // 
      resources.ApplyResources(this.label9, "label9");
      this.label9.Name = "label9";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // t_MaxDur
      // 
      resources.ApplyResources(this.t_MaxDur, "t_MaxDur");
      this.t_MaxDur.Name = "t_MaxDur";
      // 
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // t_MinDur
      // 
      resources.ApplyResources(this.t_MinDur, "t_MinDur");
      this.t_MinDur.Name = "t_MinDur";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // c_NotifyMissed
      // 
      resources.ApplyResources(this.c_NotifyMissed, "c_NotifyMissed");
      this.c_NotifyMissed.Checked = true;
      this.c_NotifyMissed.CheckState = System.Windows.Forms.CheckState.Checked;
      this.c_NotifyMissed.Name = "c_NotifyMissed";
      this.c_NotifyMissed.UseVisualStyleBackColor = true;
      // 
      // c_NotifyCompletion
      // 
      resources.ApplyResources(this.c_NotifyCompletion, "c_NotifyCompletion");
      this.c_NotifyCompletion.Checked = true;
      this.c_NotifyCompletion.CheckState = System.Windows.Forms.CheckState.Checked;
      this.c_NotifyCompletion.Name = "c_NotifyCompletion";
      this.c_NotifyCompletion.UseVisualStyleBackColor = true;
      // 
      // c_AllTagsReq
      // 
      resources.ApplyResources(this.c_AllTagsReq, "c_AllTagsReq");
      this.c_AllTagsReq.Checked = true;
      this.c_AllTagsReq.CheckState = System.Windows.Forms.CheckState.Checked;
      this.c_AllTagsReq.Name = "c_AllTagsReq";
      this.c_AllTagsReq.UseVisualStyleBackColor = true;
      // 
      // EditPatrolRoute
      // 
      this.AcceptButton = b_Save;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = b_Cancel;
      this.ControlBox = false;
      this.Controls.Add(p_ContentHolder);
      this.Controls.Add(b_Cancel);
      this.Controls.Add(b_Save);
      this.Controls.Add(c_Active);
      this.Controls.Add(t_Name);
      this.Controls.Add(label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "EditPatrolRoute";
      p_ContentHolder.ResumeLayout(false);
      p_GenBorderOptions.ResumeLayout(false);
      p_GenBorderOptions.PerformLayout();
      p_LineRoute.ResumeLayout(false);
      p_LineRoute.PerformLayout();
      p_GenRouteOptions.ResumeLayout(false);
      p_GenRouteOptions.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
