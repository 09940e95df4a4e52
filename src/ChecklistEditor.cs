/*
 * Provides a dialog for editing the tree of checklist templates for one owner type, optionally
 * narrowed to one owner record. The constructor loads every matching template row into a Template
 * tree node, puts each dependent template under its base template, and keeps the nodes with no
 * base in mTemplates as roots. Selecting a node copies its fields into the edit controls. Any
 * control change sets mDirty, and the pending edits are written back into that node before another
 * node is selected or the form is saved. Save walks each root and its subtree to insert, update
 * and relink rows, and drag and drop copies, links or moves templates within the tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
  /// <summary>
  /// One editing session: the in-memory tree is the working copy, and nothing reaches the database
  /// until Save is clicked; the Cancel button closes the form with DialogResult.Cancel and the tree
  /// is dropped.
  /// </summary>
  public class ChecklistEditor : System.Windows.Forms.Form
    {
        /// <summary>
        /// One tree node per checklist template row. Its TreeNode children are the templates that
        /// depend on it, and BaseTemplate and BaseTemplateKey point back up. New and Changed,
        /// inherited from PKTreeNode, tell SaveOne whether to insert the row, update it or leave it
        /// alone.
        /// </summary>
        private class Template : PKTreeNode
        {
            public string ItemName { get; set; }
            public string Descr { get; set; }
            /// <summary>
            /// Deprecated templates are drawn grey, and a template that is still New when
            /// deprecated is never inserted by SaveOne.
            /// </summary>
            public bool Deprecated { get; set; }

            /// <summary>
            /// Key of the template this one depends on; null marks a root, and both UpdateItems and
            /// SaveOne branch on that.
            /// </summary>
            public PrimaryKey BaseTemplateKey { get; set; }
            /// <summary>
            /// Status of the base template that triggers this one; it is only shown, edited and
            /// saved while a base template is set.
            /// </summary>
            public DynamicChecklist.EStatus DepStatus { get; set; }
            /// <summary>
            /// Key of this template's row in checklist_templatedeps, or null while no such row
            /// exists; SaveOne uses it to choose between inserting, updating and deleting that row.
            /// </summary>
            public PrimaryKey DepKey { get; set; }
            /// <summary>
            /// In-memory parent node; AddDep sets it together with BaseTemplateKey and Orphan
            /// clears both.
            /// </summary>
            public Template BaseTemplate { get; set; }

            public DynamicChecklistTemplate.EDueType DueType { get; set; }
            /// <summary>
            /// Null when no period is stored; SaveTemplate only ever replaces it with a parsed
            /// whole number, never with null.
            /// </summary>
            public int? DuePeriod { get; set; }
            public DynamicChecklistTemplate.EType ItemType { get; set; }
            public PrimaryKey.EOwner ResponsibleParty { get; set; }

            /// <summary>
            /// The three key and name pairs below limit the template to one user, division or
            /// examiner; a null key means no limit of that kind.
            /// </summary>
            public PrimaryKey UserKey { get; set; }
            public string UserName { get; set; }
            public PrimaryKey DivisionKey { get; set; }
            public string DivisionName { get; set; }
            public PrimaryKey ExaminerKey { get; set; }
            public string ExaminerName { get; set; }

            /// <summary>
            /// Builds a node from one LoadChecklist result row. Nullable columns leave their
            /// properties at null or default, and each joined name column is read only when its
            /// foreign key is present.
            /// </summary>
            public Template(DataRow row) : base(row)
            {
                ItemName = row["Name"] as string;
                Descr = row["Descr"] as string;
                Deprecated = Query.ExtractBool(row, "Deprecated", false);
                // Unboxing with a byte cast only succeeds when the column value is a byte, and
                // ResponsibleParty below must arrive as an int.
                ItemType = (DynamicChecklistTemplate.EType)(byte)row["ItemType"];
                DueType = (DynamicChecklistTemplate.EDueType)(byte)row["DueType"];
                if (row.IsNull("DuePeriod") == false)
                {
                    DuePeriod = (int)row["DuePeriod"];
                }
                ResponsibleParty = (PrimaryKey.EOwner)(int)row["ResponsibleParty"];
                if (row.IsNull("DepStatus") == false)
                {
                    DepStatus = (DynamicChecklist.EStatus)(byte)row["DepStatus"];
                }
                if (row.IsNull("DepKey") == false)
                {
                    DepKey = new PrimaryKey(row, "DepKey");
                }
                if (row.IsNull("BaseTemplate") == false)
                {
                    BaseTemplateKey = new PrimaryKey(row, "BaseTemplate");
                }
                if(row.IsNull("FK_Users") == false)
                {
                    UserKey = new PrimaryKey(row, "FK_Users");
                    UserName = row["Fullname"] as string;
                }
                if (row.IsNull("FK_Divisions") == false)
                {
                    DivisionKey = new PrimaryKey(row, "FK_Divisions");
                    DivisionName = row["DivName"] as string;
                }
                if (row.IsNull("FK_Examiners") == false)
                {
                    ExaminerKey = new PrimaryKey(row, "FK_Examiners");
                    // An examiner without a user full name falls back to the employee's first and
                    // last name; with both of those null as well, the name becomes a single space.
                    if (row.IsNull("ExaminerFullName") == false)
                    {
                        ExaminerName = row["ExaminerFullName"] as string;
                    }
                    else
                    {
                        ExaminerName = $"{row["ExaminerFirstName"]} {row["ExaminerLastName"]}";
                    }
                }

                // Sets the node text, colour and icon from the fields just read.
                UpdateItems();
            }

            /// <summary>
            /// Builds a node from an existing one for drag and drop. A link keeps the source's key,
            /// so both nodes edit the same database row, and the new node is flagged Changed. A
            /// plain copy is flagged New and gets its own row on save.
            /// </summary>
            public Template(Template inTemplate, bool isLink) : base(inTemplate.ItemName)
            {
                if (isLink == true)
                {
                    Key = inTemplate.Key;
                    Changed = true;
                }
                else
                {
                    New = true;
                }
                ItemName = inTemplate.ItemName;
                Descr = inTemplate.Descr;
                Deprecated = inTemplate.Deprecated;
                ItemType = inTemplate.ItemType;
                DueType = inTemplate.DueType;
                DuePeriod = inTemplate.DuePeriod;
                ResponsibleParty = inTemplate.ResponsibleParty;
                DepStatus = inTemplate.DepStatus;
                // The dependency row belongs to the source node, so it is not shared; SaveOne
                // inserts a fresh one for this node if it has a base when saved.
                DepKey = null;
                UserKey = inTemplate.UserKey;
                UserName = inTemplate.UserName;
                DivisionKey = inTemplate.DivisionKey;
                DivisionName = inTemplate.DivisionName;
                ExaminerKey = inTemplate.ExaminerKey;
                ExaminerName = inTemplate.ExaminerName;

                BaseTemplateKey = inTemplate.BaseTemplateKey;
                BaseTemplate = inTemplate.BaseTemplate;
                if (BaseTemplate != null)
                {
                    BaseTemplate.AddDep(this);
                }
                UpdateItems();
            }

            /// <summary>
            /// Creates a blank template with defaults: both automatic and manual item types, due
            /// immediately, owned by a user, and triggered when its base completes.
            /// </summary>
            public Template(string inName, Template inBaseTemplate) : base(inName)
            {
                ItemName = inName;
                Deprecated = false;
                ItemType = DynamicChecklistTemplate.EType.eAutomatic | DynamicChecklistTemplate.EType.eManual;
                DueType = DynamicChecklistTemplate.EDueType.eDueImmediately;
                ResponsibleParty = PrimaryKey.EOwner.eUser;
                DepStatus = DynamicChecklist.EStatus.eComplete;
                if (inBaseTemplate != null)
                {
                    inBaseTemplate.AddDep(this);
                    // AddDep marks the child Changed; that flag is cleared here because New alone
                    // already makes SaveOne insert the row and its dependency.
                    Changed = false;
                }
                New = true;
                UpdateItems();
            }

            /// <summary>
            /// Detaches the node from its base. Both base links are cleared, TreeNode.Remove takes
            /// it out of its parent collection, and Changed makes SaveOne update a saved template
            /// and delete its dependency row.
            /// </summary>
            public void Orphan()
            {
                BaseTemplate = null;
                BaseTemplateKey = null;
                Remove();
                Changed = true;
            }

            /// <summary>
            /// Attaches inDepItem as a child of this node and records this node as its base. It
            /// returns at once when the child already has a base whose key equals this node's key,
            /// so the same child is not added twice under one parent.
            /// </summary>
            public void AddDep(Template inDepItem)
            {
                if ((inDepItem.BaseTemplate != null) && (inDepItem.BaseTemplateKey == Key))
                {
                    return;
                }
                inDepItem.BaseTemplate = this;
                inDepItem.BaseTemplateKey = Key;
                Nodes.Add(inDepItem);
                // Flags the child so SaveOne writes its new base link.
                inDepItem.Changed = true;
            }

            /// <summary>
            /// Refreshes the node's text, colour and icon from its fields. Roots show image 4
            /// (checklist.png) when due immediately and image 5 (task.png) otherwise. Dependents
            /// show an image for their trigger status: 1 confirm.png, 2 delete.png, 3 subtract.png,
            /// 8 inconclusive.bmp, and -1 for any other status.
            /// </summary>
            public void UpdateItems()
            {
                Text = ItemName;
                ForeColor = Deprecated ? Color.DarkGray : Color.Black;
                if (BaseTemplateKey == null)
                {
                    if (DueType == DynamicChecklistTemplate.EDueType.eDueImmediately)
                    {
                        ImageIndex = 4;   // See the il_Checklist bitmaps
                    }
                    else
                    {
                        ImageIndex = 5;   // See the il_Checklist bitmaps
                    }
                    return;
                }
                switch(DepStatus)
                {
                    case DynamicChecklist.EStatus.eComplete:
                        ImageIndex = 1;   // See the il_Checklist bitmaps
                        break;
                    case DynamicChecklist.EStatus.eFailed:
                        ImageIndex = 2;   // See the il_Checklist bitmaps
                        break;
                    case DynamicChecklist.EStatus.eCancelled:
                        ImageIndex = 3;   // See the il_Checklist bitmaps
                        break;
                    case DynamicChecklist.EStatus.eOnHold:
                        ImageIndex = 8;   // See the il_Checklist bitmaps
                        break;
                    default:
                        ImageIndex = -1;  // See the il_Checklist bitmaps
                        break;
                }
            }
        }

        /// <summary>
        /// Connection manager used for every read and for the save.
        /// </summary>
        private ConnMgr mConnMgr;
        /// <summary>
        /// Owner type whose templates are edited; it is also written into the FO_Owner column of
        /// each inserted template.
        /// </summary>
        private PrimaryKey.EOwner mItemOwner;
        /// <summary>
        /// Optional owner record; null selects the templates stored with no owner record, and it is
        /// written as FK_Owner on insert.
        /// </summary>
        private PrimaryKey mItemKey;
        /// <summary>
        /// Set by every edit-control change handler and cleared by SetupUI and SaveCurrentTemplate;
        /// while it is false, switching nodes writes nothing into the previous template.
        /// </summary>
        private bool mDirty;
        /// <summary>
        /// Node whose values the edit controls show; null while nothing is selected.
        /// </summary>
        private Template mCurTemplate;
        /// <summary>
        /// SaveOne is only called for these roots and reaches every other node through its parent's
        /// Nodes.
        /// </summary>
        private List<Template> mTemplates;  // Just the base ones without a base, all others are referenced as nodes from another
        /// <summary>
        /// Pending limit keys for the current template: SetupUI loads them from the template, the
        /// limit buttons change them, and SaveTemplate copies them back.
        /// </summary>
        private PrimaryKey mNewUserKey;
        private PrimaryKey mNewDivisionKey;
        private PrimaryKey mNewExaminerKey;
        /// <summary>
        /// State returned by DevSupport.VALMEMEXDragDrop.MouseDown and passed back on mouse move
        /// and mouse up to decide when a drag starts.
        /// </summary>
        private object mDragDropData;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Label l_Scope;
        private System.Windows.Forms.Button b_AddTop;
        private System.Windows.Forms.Button b_AddSub;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rb_OnHold;
        private System.Windows.Forms.RadioButton rb_Cancelled;
        private System.Windows.Forms.RadioButton rb_Failed;
        private System.Windows.Forms.RadioButton rb_Complete;
        private System.Windows.Forms.TextBox t_Descr;
        private System.Windows.Forms.TextBox t_Name;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox t_DuePeriod;
        private System.Windows.Forms.ComboBox cb_DueType;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label l_LimitToDivision;
        private System.Windows.Forms.Label l_LimitToUser;
        private System.Windows.Forms.Button b_LimitToDivision;
        private System.Windows.Forms.Button b_LimitToUser;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cb_RespParty;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox c_Deprecated;
        private System.Windows.Forms.Label l_LimitToExaminer;
        private System.Windows.Forms.Button b_LimitToExaminer;
        private System.Windows.Forms.TreeView lv_Items;
        private System.Windows.Forms.CheckBox c_Automatic;
        private System.Windows.Forms.CheckBox c_Manual;
        private System.Windows.Forms.ImageList il_Checklist;
        private Button b_ACOptions;

        /// <summary>
        /// The order matters: SetupUI runs with no node selected, so it clears and disables the
        /// edit controls; then the scope label is filled and the templates are loaded into the
        /// tree.
        /// </summary>
        public ChecklistEditor(ConnMgr inConnMgr, PrimaryKey.EOwner inItemOwner, PrimaryKey inItemKey = null) : base()
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mItemOwner = inItemOwner;
            mItemKey = inItemKey;
            SetupUI();
            SetupDescription();
            LoadChecklist();
        }

        private void SetupDescription()
        {
            // Drops the first character of the enum name for the label; for example eContract
            // gives Contract.
            String ownerName = mItemOwner.ToString().Substring(1);
            String name = null;
            String table = null;
            // Column that QuickQuery reads for the display name; badge types and proposals use
            // other columns.
            String fieldName = "Name";
            switch (mItemOwner)
            {
                case PrimaryKey.EOwner.eClient:
                    table = "clients";
                    break;
                case PrimaryKey.EOwner.eContract:
                    table = "contracts";
                    break;
                case PrimaryKey.EOwner.eTestType:
                    table = "testtypes";
                    break;
                case PrimaryKey.EOwner.eBadgeType:
                    table = "badgetypes";
                    fieldName = "Descr";
                    break;
                case PrimaryKey.EOwner.eProposal:
                    table = "proposals";
                    fieldName = "Title";
                    break;
                case PrimaryKey.EOwner.eGroupField:
                    table = "empgroupfields";
                    break;
                case PrimaryKey.EOwner.ePolyAuth:
                    ownerName = "Polygraph Authorization";
                    // A polygraph authorization has no single name column, so its label is built
                    // from a join to its contract, client and test type.
                    if (mItemKey != null)
                    {
                        String cmd = "SELECT EAC, clients.Name AS Client, contracts.Name AS Contract, testtypes.Name AS TestType " +
                                     "FROM poly_auths " +
                                     "INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
                                     "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                                     "INNER JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index " +
                                     "WHERE poly_auths." + PrimaryKey.WhereClause;
                        Query q = new Query(mConnMgr, cmd, "poly_auths", false);
                        mItemKey.AddWhereParms(q);
                        DataTable dt = q.Run();
                        q.Close();
                        // Only a single matching row fills the name; otherwise name stays null and
                        // the label uses the generic wording.
                        if (dt.Rows.Count == 1)
                        {
                            DataRow row = dt.Rows[0];
                            name = $"({row["EAC"]}) for the {row["Client"]} under contract {row["Contract"]} for test type {row["TestType"]}";
                        }
                    }
                    break;
                // These owner types have no lookup table, so no record name is looked up for them.
                case PrimaryKey.EOwner.eInvoice:
                case PrimaryKey.EOwner.eTrackedTest:
                case PrimaryKey.EOwner.eCharge:
                    break;
                default:
                    // Any other owner type stops the constructor before the form can be shown.
                    throw new Exception($"Editor does not support this owner type: {mItemOwner}");
            }

            // PolyAuth leaves table null, so the name built from its join is kept as it is.
            if((mItemKey != null) && (table != null))
            {
                // Reads fieldName from the row of table with mItemKey; the name found so far, null
                // at this point, is passed as the last argument.
                name = Query.QuickQuery(mConnMgr, mItemKey, table, fieldName, name);
            }
            // Example: eClient with no key gives "You are editing the checklist templates for all
            // Clients", while a key with a found name names that client. The three table-less
            // owner types always get the all-items wording.
            String description = (name != null) ? $"You are editing the checklist templates for {ownerName} {name}." : $"You are editing the checklist templates for all {ownerName}s";

            l_Scope.Text = description;
        }

        /// <summary>
        /// Reads every template for this owner, builds the nodes, links dependents under their
        /// bases and fills the tree. Rows come sorted by name, and roots and children are added in
        /// that order, so each level appears alphabetically.
        /// </summary>
        private void LoadChecklist()
        {
            // The left join matches checklist_templatedeps rows whose DepTemplate is this
            // template, bringing in its base key, trigger status and dependency key. A template
            // without such a row gets nulls and becomes a root, and a template with several such
            // rows comes back once per row.
            String cmd = "SELECT checklist_templates.PK_Index, checklist_templates.Name, checklist_templates.Descr,DuePeriod, DueType, ResponsibleParty, ItemType, checklist_templates.Deprecated," +
                         "checklist_templates.FK_Users, checklist_templates.FK_Divisions, checklist_templates.FK_Examiners," +
                         "users.FullName, divisions.Name AS DivName,BaseTemplate, checklist_templatedeps.PK_Index AS DepKey, DepStatus," +
                         "TEUsers.FullName AS ExaminerFullName, TEEmps.FirstName AS ExaminerFirstName, TEEmps.LastName AS ExaminerLastName " +
                         "FROM checklist_templates " +
                         "LEFT JOIN checklist_templatedeps ON checklist_templatedeps.DepTemplate=checklist_templates.PK_Index " +
                         "LEFT JOIN users ON checklist_templates.FK_Users=users.PK_Index " +
                         "LEFT JOIN divisions ON checklist_templates.FK_Divisions=divisions.PK_Index " +
                         "LEFT JOIN testexaminers ON checklist_templates.FK_Examiners=testexaminers.PK_Index " +
                         "LEFT JOIN users AS TEUsers ON testexaminers.FK_Users=TEUsers.PK_Index " +
                         "LEFT JOIN employees AS TEEmps ON testexaminers.FK_Employees=TEEmps.PK_Index " +
                         "WHERE FO_Owner=@FO_Owner AND ";
            // A null owner key selects the templates stored with no owner record.
            if (mItemKey == null)
            {
                cmd += "FK_Owner IS NULL";
            }
            else
            {
                cmd += "FK_Owner=@FK_Owner";
            }
            cmd += " ORDER BY checklist_templates.Name";
            Query q = new Query(mConnMgr, cmd, "checklist_templates", false);
            q.AddInputParameter("@FO_Owner", (int)mItemOwner);
            // The parameter is added in both cases; when the key is null the SQL does not refer to
            // it.
            q.AddInputParameter("@FK_Owner", mItemKey);
            DataTable dt = q.Run();
            q.Close();

            mTemplates = new List<ChecklistEditor.Template>();
            List<Template> items = new List<ChecklistEditor.Template>();
            foreach (DataRow row in dt.Rows)
            {
                Template t = new Template(row);
                items.Add(t);
            }

            // Link up the dependencies, any nodes that don't have a base template are the root nodes for the tree
            foreach (Template t in items)
            {
                // Roots go both into the tree and into mTemplates, which drives the save.
                if(t.BaseTemplateKey == null)
                {
                    mTemplates.Add(t);
                    lv_Items.Nodes.Add(t);
                    continue;
                }
                // Finds the base by key among the loaded rows. A template whose base is not among
                // them is attached nowhere, so it is neither shown nor saved.
                foreach(Template t2 in items)
                {
                    if(t2.Key == t.BaseTemplateKey)
                    {
                        // Note that we do the link in the other direction so that TreeNode Parent reflects the base template
                        t2.AddDep(t);
                        break;
                    }
                }
            }

            // AddDep flagged each linked child Changed, so without this reset Save would rewrite
            // rows nobody touched.
            foreach(Template t in items)    // Mark unchanged since this is just an initial setup
            {
                t.Changed = false;
            }

            // Loading is not an edit.
            mDirty = false;
        }

        /// <summary>
        /// Flushes the selected template's pending edits first, then saves every root and its
        /// subtree through one shared NonQuery before closing with OK.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            SaveCurrentTemplate();
            NonQuery q = new NonQuery(mConnMgr);
            foreach (Template template in mTemplates)
            {
                SaveOne(template, q);
            }
            q.Close();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Writes one template and then recurses into its children, so a parent is always handled
        /// before its dependents. New templates are inserted, except deprecated ones, and changed
        /// ones are updated. Untouched templates write nothing, but their children are still
        /// visited.
        /// </summary>
        private void SaveOne(Template template, NonQuery q)
        {
            if (template.New == true)
            {
                // A template that is created and deprecated in the same session is never written.
                if (template.Deprecated == false)
                {
                    String cmd = "INSERT INTO checklist_templates SET FK_Owner=@FK_Owner, FO_Owner=@FO_Owner,Name=@Name, Descr=@Descr, DuePeriod=@DuePeriod, DueType=@DueType, " +
                                                                     "ResponsibleParty=@ResponsibleParty,ItemType=@ItemType, FK_Users=@FK_Users, FK_Examiners=@FK_Examiners," +
                                                                     "FK_Divisions=@FK_Divisions, Deprecated=@Deprecated";
                    q.Reset(cmd);
                    q.AddInputParameter("@FK_Owner", mItemKey);
                    q.AddInputParameter("@FO_Owner", (object)mItemOwner);
                    q.AddInputParameter("@Name", template.ItemName);
                    q.AddInputParameter("@Descr", template.Descr);
                    q.AddInputParameter("@DuePeriod", template.DuePeriod);
                    q.AddInputParameter("@DueType", (object)template.DueType);
                    q.AddInputParameter("@ResponsibleParty", (object)template.ResponsibleParty);
                    q.AddInputParameter("@ItemType", (object)template.ItemType);
                    q.AddInputParameter("@FK_Users", template.UserKey);
                    q.AddInputParameter("@FK_Examiners", template.ExaminerKey);
                    q.AddInputParameter("@FK_Divisions", template.DivisionKey);
                    q.AddInputParameter("@Deprecated", template.Deprecated);
                    // Run is given the current key, and its result becomes the template's key,
                    // which the dependency insert below uses as DepTemplate.
                    template.Key = q.Run(template.Key);

                    // Only a template with a base gets a dependency row.
                    if (template.BaseTemplateKey != null)
                    {
                        cmd = "INSERT INTO checklist_templatedeps SET BaseTemplate=@BaseTemplate, DepTemplate=@DepTemplate, DepStatus=@DepStatus";
                        q.Reset(cmd);
                        q.AddInputParameter("@BaseTemplate", template.BaseTemplateKey);
                        q.AddInputParameter("@DepTemplate", template.Key);
                        q.AddInputParameter("@DepStatus", (byte)template.DepStatus);
                        template.DepKey = q.Run(template.DepKey);
                    }
                }
            }
            else if (template.Changed == true)
            {
                // Updates the template row; the owner columns keep the values they were inserted
                // with.
                String cmd = $"UPDATE checklist_templates SET Name=@Name, Descr=@Descr, DuePeriod=@DuePeriod, DueType=@DueType, " +
                                                             $"ResponsibleParty=@ResponsibleParty,ItemType=@ItemType, FK_Users=@FK_Users, FK_Examiners=@FK_Examiners," +
                                                             $"FK_Divisions=@FK_Divisions, Deprecated=@Deprecated WHERE {PrimaryKey.WhereClause}";
                q.Reset(cmd);
                template.Key.AddWhereParms(q);
                q.AddInputParameter("@Name", template.ItemName);
                q.AddInputParameter("@Descr", template.Descr);
                q.AddInputParameter("@DuePeriod", template.DuePeriod);
                q.AddInputParameter("@DueType", (object)template.DueType);
                q.AddInputParameter("@ResponsibleParty", (object)template.ResponsibleParty);
                q.AddInputParameter("@ItemType", (object)template.ItemType);
                q.AddInputParameter("@FK_Users", template.UserKey);
                q.AddInputParameter("@FK_Examiners", template.ExaminerKey);
                q.AddInputParameter("@FK_Divisions", template.DivisionKey);
                q.AddInputParameter("@Deprecated", template.Deprecated);
                q.Run();

                // Three cases keep checklist_templatedeps in step. No base but a stored row
                // deletes that row, a base with a row updates it, and a base without a row inserts
                // one. Example: a saved child dragged out to the root is orphaned, so its
                // dependency row is deleted here.
                if (template.BaseTemplateKey == null)
                {
                    if (template.DepKey != null)
                    {
                        cmd = $"DELETE FROM checklist_templatedeps WHERE {PrimaryKey.WhereClause}";
                        q.Reset(cmd);
                        template.DepKey.AddWhereParms(q);
                        q.Run();
                        template.DepKey = null;
                    }
                }
                else if (template.DepKey != null)
                {
                    cmd = $"UPDATE checklist_templatedeps SET BaseTemplate=@BaseTemplate, DepTemplate=@DepTemplate, DepStatus=@DepStatus WHERE {PrimaryKey.WhereClause}";
                    q.Reset(cmd);
                    template.DepKey.AddWhereParms(q);
                    q.AddInputParameter("@BaseTemplate", template.BaseTemplateKey);
                    q.AddInputParameter("@DepTemplate", template.Key);
                    q.AddInputParameter("@DepStatus", (byte)template.DepStatus);
                    q.Run();
                }
                else
                {
                    cmd = "INSERT INTO checklist_templatedeps SET BaseTemplate=@BaseTemplate, DepTemplate=@DepTemplate, DepStatus=@DepStatus";
                    q.Reset(cmd);
                    q.AddInputParameter("@BaseTemplate", template.BaseTemplateKey);
                    q.AddInputParameter("@DepTemplate", template.Key);
                    q.AddInputParameter("@DepStatus", (byte)template.DepStatus);
                    template.DepKey = q.Run(template.DepKey);
                }
            }

            // Children are visited whatever happened above, including under a new deprecated
            // template that was skipped.
            foreach (Template t in template.Nodes)
            {
                SaveOne(t, q);
            }
        }

        /// <summary>
        /// Runs before SetupUI so that the values in the controls are written into the previously
        /// selected node while mCurTemplate still points at it.
        /// </summary>
        private void lv_Items_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            SaveCurrentTemplate();
            SetupUI();
        }

        /// <summary>
        /// Copies the pending control edits into the current template, but only when some control
        /// changed since SetupUI filled them.
        /// </summary>
        private void SaveCurrentTemplate()
        {
            if (mCurTemplate == null)
            {
                return;
            }
            if (mDirty == false)
            {
                return;
            }

            // A null key means the template has never been saved, so no other node can share its
            // row.
            if(mCurTemplate.Key == null)    // If it's new, just save this one
            {
                SaveTemplate(mCurTemplate);
            }
            else    // Otherwise it's a reference to another template en match fully recursing to the bottom of the tree
            {
                // Linked copies share a key, so every node with the current template's key
                // receives the same values.
                SaveSubTemplates(lv_Items.Nodes, mCurTemplate);
            }
            // SaveSubTemplates cleared Changed on every match, so the selected node ends up as the
            // only flagged one and SaveOne updates the shared row through it.
            mCurTemplate.Changed = true;
            mDirty = false;
        }

        /// <summary>
        /// Depth-first walk over the whole tree that applies the control values to each node whose
        /// key equals match.Key.
        /// </summary>
        private void SaveSubTemplates(TreeNodeCollection nodes, Template match)
        {
            foreach (Template t in nodes)
            {
                if(t.Key == match.Key)
                {
                    SaveTemplate(t);
                    // SaveTemplate set Changed; it is cleared on every match, and the caller then
                    // flags the selected node again.
                    t.Changed = false;
                }
                SaveSubTemplates(t.Nodes, match);
            }
        }

        /// <summary>
        /// Copies the edit-control values into one template and refreshes its node. A null template
        /// is ignored, and a combo box with no selection leaves its field unchanged.
        /// </summary>
        private void SaveTemplate(Template template)
        {
            if (template == null)
            {
                return;
            }
            template.Changed = true;
            template.ItemName = t_Name.Text;
            template.Descr = t_Descr.Text;
            // The two check boxes combine as flags: both checked gives eAutomatic | eManual, and
            // neither checked gives 0.
            template.ItemType = (DynamicChecklistTemplate.EType)((c_Automatic.Checked ? (int)DynamicChecklistTemplate.EType.eAutomatic : 0) |
                                                                 (c_Manual.Checked ? (int)DynamicChecklistTemplate.EType.eManual : 0));
            template.Deprecated = c_Deprecated.Checked;
            // Index order must match the cb_RespParty items and the reverse mapping in SetupUI.
            switch(cb_RespParty.SelectedIndex)
            {
                case 0:
                    template.ResponsibleParty = PrimaryKey.EOwner.eEmployee;
                    break;
                case 1:
                    template.ResponsibleParty = PrimaryKey.EOwner.eUser;
                    break;
                case 2:
                    template.ResponsibleParty = PrimaryKey.EOwner.eTestExaminer;
                    break;
                default:
                    break;
            }
            // Index order must match the cb_DueType items and the reverse switch in SetupUI.
            switch (cb_DueType.SelectedIndex)
            {
                case 0: // No due date
                    template.DueType = DynamicChecklistTemplate.EDueType.eNoDueDate;
                    break;
                case 1: // Due immediately
                    template.DueType = DynamicChecklistTemplate.EDueType.eDueImmediately;
                    break;
                case 2: // Due from the test date
                    template.DueType = DynamicChecklistTemplate.EDueType.eDueFromTestDate;
                    break;
                case 3: // Due from creation of item's creation date
                    template.DueType = DynamicChecklistTemplate.EDueType.eDueFromCreationOfItem;
                    break;
                case 4: // Due from the completion of the dependent item
                    template.DueType = DynamicChecklistTemplate.EDueType.eDueFromCompletionOfDependent;
                    break;
                case 5: // Due from the due date of the dependent item
                    template.DueType = DynamicChecklistTemplate.EDueType.eDueFromDueDateOfDependent;
                    break;
                case 6: // Due from the completion of the first checklist item
                    template.DueType = DynamicChecklistTemplate.EDueType.eDueFromCompletionOfFirstChecklist;
                    break;
                case 7: // Due from the due date of the first checklist item
                    template.DueType = DynamicChecklistTemplate.EDueType.eDueFromDueDateOfFirstChecklist;
                    break;
                case 8: // Due from scheduled date.
                    template.DueType = DynamicChecklistTemplate.EDueType.eDueFromScheduledDate;
                    break;
                default:
                    break;
            }
            // An empty or non-numeric period keeps the previous value. "14" sets 14, while "" or
            // "two" leaves DuePeriod as it was, so clearing the box does not clear the period.
            if(String.IsNullOrEmpty(t_DuePeriod.Text) == false)
            {
                if (int.TryParse(t_DuePeriod.Text, out int duePeriod) == true)
                {
                    template.DuePeriod = duePeriod;
                }
            }

            template.UserKey = mNewUserKey;
            template.UserName = (template.UserKey == null) ? "" : l_LimitToUser.Text;
            template.DivisionKey = mNewDivisionKey;
            template.DivisionName = (template.DivisionKey == null) ? "" : l_LimitToDivision.Text;
            template.ExaminerKey = mNewExaminerKey;
            template.ExaminerName = (template.ExaminerKey == null) ? "" : l_LimitToExaminer.Text;

            // The trigger status only applies to dependents; when no radio button is checked the
            // status is kept.
            if (template.BaseTemplate != null)
            {
                if (rb_Complete.Checked == true)
                {
                    template.DepStatus = DynamicChecklist.EStatus.eComplete;
                }
                if (rb_Cancelled.Checked == true)
                {
                    template.DepStatus = DynamicChecklist.EStatus.eCancelled;
                }
                if (rb_Failed.Checked == true)
                {
                    template.DepStatus = DynamicChecklist.EStatus.eFailed;
                }
                if (rb_OnHold.Checked == true)
                {
                    template.DepStatus = DynamicChecklist.EStatus.eOnHold;
                }
            }
            // Redraws the node, for example switching a root's icon when its due type changes
            // between immediate and any other type.
            template.UpdateItems();
        }

        /// <summary>
        /// Loads the selected node into the edit controls, or clears and disables them when nothing
        /// is selected. Setting the controls fires their change handlers, which set mDirty, so each
        /// branch resets mDirty at its end.
        /// </summary>
        private void SetupUI()
        {
            if (lv_Items.SelectedNode == null)
            {
                mCurTemplate = null;
                t_Name.Text = "";
                t_Name.Enabled = false;
                t_Descr.Text = "";
                t_Descr.Enabled = false;
                rb_Complete.Checked = false;
                rb_Complete.Enabled = false;
                rb_Cancelled.Checked = false;
                rb_Cancelled.Enabled = false;
                rb_Failed.Checked = false;
                rb_Failed.Enabled = false;
                rb_OnHold.Checked = false;
                rb_OnHold.Enabled = false;
                cb_DueType.SelectedIndex = -1;
                cb_DueType.Enabled = false;
                t_DuePeriod.Text = "";
                t_DuePeriod.Enabled = false;
                cb_RespParty.SelectedIndex = -1;
                cb_RespParty.Enabled = false;
                c_Manual.Checked = false;
                c_Manual.Enabled = false;
                c_Automatic.Checked = false;
                c_Automatic.Enabled = false;
                l_LimitToUser.Text = "";
                b_LimitToUser.Enabled = false;
                l_LimitToDivision.Text = "";
                b_LimitToDivision.Enabled = false;
                l_LimitToExaminer.Text = "";
                b_LimitToExaminer.Enabled = false;
                c_Deprecated.Checked = false;
                c_Deprecated.Enabled = false;
                b_ACOptions.Enabled = false;
                mDirty = false;
            }
            else
            {
                mCurTemplate = (lv_Items.SelectedNode as Template);
                // The pending limit keys start from the template's own keys so that SaveTemplate
                // keeps any limit the user did not change.
                mNewUserKey = mCurTemplate.UserKey;
                mNewDivisionKey = mCurTemplate.DivisionKey;
                mNewExaminerKey = mCurTemplate.ExaminerKey;
                // An unknown due type falls back to index 0, no due date, and an unknown party
                // below falls back to index 0 as well.
                int dueSelect = 0;
                switch(mCurTemplate.DueType)
                {
                    case DynamicChecklistTemplate.EDueType.eNoDueDate:
                        dueSelect = 0;
                        break;
                    case DynamicChecklistTemplate.EDueType.eDueImmediately:
                        dueSelect = 1;
                        break;
                    case DynamicChecklistTemplate.EDueType.eDueFromTestDate:
                        dueSelect = 2;
                        break;
                    case DynamicChecklistTemplate.EDueType.eDueFromCreationOfItem:
                        dueSelect = 3;
                        break;
                    case DynamicChecklistTemplate.EDueType.eDueFromCompletionOfDependent:
                        dueSelect = 4;
                        break;
                    case DynamicChecklistTemplate.EDueType.eDueFromDueDateOfDependent:
                        dueSelect = 5;
                        break;
                    case DynamicChecklistTemplate.EDueType.eDueFromCompletionOfFirstChecklist:
                        dueSelect = 6;
                        break;
                    case DynamicChecklistTemplate.EDueType.eDueFromDueDateOfFirstChecklist:
                        dueSelect = 7;
                        break;
                    case DynamicChecklistTemplate.EDueType.eDueFromScheduledDate:
                        dueSelect = 8;
                        break;
                    default:
                        break;
                }

                int partySelect = 0;
                switch(mCurTemplate.ResponsibleParty)
                {
                    case PrimaryKey.EOwner.eEmployee:
                        partySelect = 0;
                        break;
                    case PrimaryKey.EOwner.eUser:
                        partySelect = 1;
                        break;
                    case PrimaryKey.EOwner.eTestExaminer:
                        partySelect = 2;
                        break;
                    default:
                        break;
                }

                t_Name.Text = mCurTemplate.ItemName;
                t_Name.Enabled = true;
                t_Descr.Text = mCurTemplate.Descr;
                t_Descr.Enabled = true;
                cb_DueType.SelectedIndex = dueSelect;
                cb_DueType.Enabled = true;
                // A null period shows as an empty box.
                t_DuePeriod.Text = mCurTemplate.DuePeriod.HasValue ? mCurTemplate.DuePeriod.Value.ToString() : null;
                t_DuePeriod.Enabled = true;
                cb_RespParty.SelectedIndex = partySelect;
                cb_RespParty.Enabled = true;
                c_Manual.Checked = (mCurTemplate.ItemType & DynamicChecklistTemplate.EType.eManual) != 0;
                c_Manual.Enabled = true;
                c_Automatic.Checked = (mCurTemplate.ItemType & DynamicChecklistTemplate.EType.eAutomatic) != 0;
                c_Automatic.Enabled = true;
                l_LimitToUser.Text = mCurTemplate.UserName ?? "<none>";
                b_LimitToUser.Enabled = true;
                l_LimitToDivision.Text = mCurTemplate.DivisionName ?? "<none>";
                b_LimitToDivision.Enabled = true;
                l_LimitToExaminer.Text = mCurTemplate.ExaminerName ?? "<none>";
                b_LimitToExaminer.Enabled = true;
                c_Deprecated.Checked = mCurTemplate.Deprecated;
                c_Deprecated.Enabled = true;
                b_ACOptions.Enabled = true;

                // Roots have no trigger, so the status buttons are cleared and disabled.
                if (mCurTemplate.BaseTemplate == null)
                {
                    rb_Complete.Checked = false;
                    rb_Complete.Enabled = false;
                    rb_Cancelled.Checked = false;
                    rb_Cancelled.Enabled = false;
                    rb_Failed.Checked = false;
                    rb_Failed.Enabled = false;
                    rb_OnHold.Checked = false;
                    rb_OnHold.Enabled = false;
                }
                else
                {
                    rb_Complete.Checked = (mCurTemplate.DepStatus == DynamicChecklist.EStatus.eComplete);
                    rb_Complete.Enabled = true;
                    rb_Cancelled.Checked = (mCurTemplate.DepStatus == DynamicChecklist.EStatus.eCancelled);
                    rb_Cancelled.Enabled = true;
                    rb_Failed.Checked = (mCurTemplate.DepStatus == DynamicChecklist.EStatus.eFailed);
                    rb_Failed.Enabled = true;
                    rb_OnHold.Checked = (mCurTemplate.DepStatus == DynamicChecklist.EStatus.eOnHold);
                    rb_OnHold.Enabled = true;
                }
                mDirty = false;
            }
        }

        /// <summary>
        /// Adds a blank root. Selecting it raises AfterSelect, which saves the previous node's
        /// edits and then loads this one.
        /// </summary>
        private void b_AddTop_Click(object sender, EventArgs e)
        {
            Template newTemplate = new Template("New checklist item", null);
            lv_Items.Nodes.Add(newTemplate);
            // Registered as a root so that Save reaches it.
            mTemplates.Add(newTemplate);
            lv_Items.SelectedNode = newTemplate;
        }

        /// <summary>
        /// Adds a blank dependent under the selected template. The Template constructor attaches it
        /// through AddDep, and it stays out of mTemplates because Save reaches it through its
        /// parent.
        /// </summary>
        private void b_AddSub_Click(object sender, EventArgs e)
        {
            if (mCurTemplate == null)
            {
                return;
            }
            Template curTemplate = lv_Items.SelectedNode as Template;

            Template newTemplate = new Template("New checklist item", curTemplate);
            lv_Items.SelectedNode = newTemplate;
        }

        /// <summary>
        /// Every edit-control change handler funnels into this.
        /// </summary>
        private void SetDirty()
        {
            mDirty = true;
        }

        private void rb_Complete_CheckedChanged(object sender, System.EventArgs e)
        {
            SetDirty();
        }

        private void rb_Failed_CheckedChanged(object sender, System.EventArgs e)
        {
            SetDirty();
        }

        private void rb_Cancelled_CheckedChanged(object sender, System.EventArgs e)
        {
            SetDirty();
        }

        private void rb_OnHold_CheckedChanged(object sender, System.EventArgs e)
        {
            SetDirty();
        }

        private void cb_DueType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            SetDirty();
        }

        private void t_DuePeriod_TextChanged(object sender, System.EventArgs e)
        {
            SetDirty();
        }

        private void cb_RespParty_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            SetDirty();
        }

        private void cb_ItemType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            SetDirty();
        }

        /// <summary>
        /// Lets the user pick one active user as the limit. Cancel leaves everything unchanged, and
        /// confirming with nothing selected removes the limit. Otherwise the first selected row
        /// becomes the pending user key and label text.
        /// </summary>
        private void b_LimitToUser_Click(object sender, System.EventArgs e)
        {
            String cmd = "SELECT PK_Index, FullName " +
                         "FROM users " +
                         "WHERE Active=@Active " +
                         "ORDER BY FullName";
            Query q = new Query(mConnMgr, cmd, "users", false);
            q.AddInputParameter("@Active", true);
            DataTable dt = q.Run();
            q.Close();
            PKListDialog pd = new PKListDialog("Select User", "Select the user to limit this checklist item to:", false);
            pd.AddColumn("User");
            foreach (DataRow row in dt.Rows)
            {
                String x = row["FullName"] as string;
                // The third argument is true only for the row whose key equals the pending user
                // key.
                pd.AddRow(row, x, (mNewUserKey != null) && (mNewUserKey == (long)row["PK_Index"]));
            }

            if (pd.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            List<PKListItem> users = pd.GetSelection();
            if (users.Count == 0)
            {
                mNewUserKey = null;
                l_LimitToUser.Text = "";
            }
            else
            {
                mNewUserKey = users[0].Key;
                l_LimitToUser.Text = users[0].Text;
            }
            // The choice stays pending until SaveCurrentTemplate copies it into the template.
            SetDirty();
        }

        /// <summary>
        /// Same pattern for divisions through SelectDivision: choosing all divisions clears the
        /// limit, otherwise the first selected division and its name are used.
        /// </summary>
        private void b_LimitToDivision_Click(object sender, System.EventArgs e)
        {
            SelectDivision sd = new SelectDivision(mConnMgr, PrimaryKey.EOwner.eUser, null, true);
            if (sd.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            if (sd.AllDivisions == true)
            {
                mNewDivisionKey = null;
                l_LimitToDivision.Text = "";
            }
            else
            {
                mNewDivisionKey = (PrimaryKey)sd.SelectedDivisions[0];
                l_LimitToDivision.Text = (string)sd.SelectedDivisionNames[0];
            }
            SetDirty();
        }

        /// <summary>
        /// Lists active examiners for the limit. The users join is filtered on users.Active, and
        /// rows where that join found no user fail the test, so only examiners with an active
        /// linked user appear.
        /// </summary>
        private void b_LimitToExaminer_Click(object sender, System.EventArgs e)
        {
            String cmd = "SELECT testexaminers.PK_Index, users.FullName, testexaminers.FK_Users, testexaminers.FK_Employees," +
                         "employees.FirstName, employees.LastName " +
                         "FROM testexaminers " +
                         "LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index " +
                         "LEFT JOIN employees ON testexaminers.FK_Employees=employees.PK_Index " +
                         "WHERE testexaminers.Active=@Active AND users.Active=@Active " +
                         "ORDER BY FullName, FirstName, LastName";
            Query q = new Query(mConnMgr, cmd, "testexaminers", false);
            q.AddInputParameter("@Active", true);
            DataTable dt = q.Run();
            q.Close();
            PKListDialog pd = new PKListDialog("Select Examiner", "Select the examiner to limit this checklist item to:", false);
            pd.AddColumn("Examiner");
            foreach (DataRow row in dt.Rows)
            {
                String name = null;
                // Falls back to first and last name when FullName is null, as the Template
                // constructor does.
                if (row.IsNull("FullName") == false)
                {
                    name = row["FullName"] as string;
                }
                else
                {
                    name = $"{row["FirstName"]} {row["LastName"]}";
                }
                pd.AddRow(row, name, (mNewExaminerKey != null) && (mNewExaminerKey == (long)row["PK_Index"]));
            }

            if (pd.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            List<PKListItem> examiners = pd.GetSelection();
            if (examiners.Count == 0)
            {
                mNewExaminerKey = null;
                l_LimitToExaminer.Text = "";
            }
            else
            {
                mNewExaminerKey = examiners[0].Key;
                l_LimitToExaminer.Text = examiners[0].Text;
            }
            SetDirty();
        }

        private void t_Name_TextChanged(object sender, EventArgs e)
        {
            SetDirty();
        }

        private void t_Descr_TextChanged(object sender, EventArgs e)
        {
            SetDirty();
        }

        private void c_Deprecated_CheckedChanged(object sender, EventArgs e)
        {
            SetDirty();
        }

        private void c_Manual_CheckedChanged(object sender, EventArgs e)
        {
            SetDirty();
        }

        private void c_Automatic_CheckedChanged(object sender, EventArgs e)
        {
            SetDirty();
        }

        /// <summary>
        /// Finds a node by key anywhere in the tree.
        /// </summary>
        private Template FindTemplate(PrimaryKey inKey)
        {
            return FindTemplate(lv_Items.Nodes, inKey);
        }

        /// <summary>
        /// Searches depth-first, each parent before its children, and returns the first match;
        /// linked copies share a key, so the earliest one in tree order wins.
        /// </summary>
        private Template FindTemplate(TreeNodeCollection inNodes, PrimaryKey inKey)
        {
            foreach(Template temp in inNodes)
            {
                if(temp.Key == inKey)
                {
                    return temp;
                }
                Template t = FindTemplate(temp.Nodes, inKey);
                if(t != null)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Handles a checklist item dropped on the tree. The dragged item is found again by key in
        /// this tree, and the node under the pointer is the target. A drop on empty space makes the
        /// result a root.
        /// </summary>
        private void lv_Items_DragDrop(object sender, DragEventArgs e)
        {
            HQ.DevSupport.VALMEMEXDragDrop drag = DevSupport.VALMEMEXDragDrop.SetEffect(e, PrimaryKey.EOwner.eChecklistItem, false);
            if (drag == null)
            {
                return;
            }
            Point p = new Point(e.X, e.Y);
            // DragEventArgs gives screen coordinates, while GetNodeAt needs client coordinates.
            p = lv_Items.PointToClient(p);
            Template target = (Template)lv_Items.GetNodeAt(p);
            Template source = FindTemplate(drag.OwnerKey);
            // A drop whose key is not in this tree is ignored.
            if (source == null)
            {
                return;
            }
            if (e.Effect == DragDropEffects.Link || e.Effect == DragDropEffects.Copy)
            {
                // A link keeps the source key and shares its row, and a copy becomes a New
                // template that Save inserts.
                Template copy = new Template(source, (e.Effect == DragDropEffects.Link));
                if (target == null)
                {
                    // Clears the base the copy took from its source and detaches it before it
                    // becomes a root.
                    copy.Orphan();
                    lv_Items.Nodes.Add(copy);
                    // Registered as a root so that Save reaches it.
                    mTemplates.Add(copy);
                    return;
                }
                target.AddDep(copy);
            }
            else if (e.Effect == DragDropEffects.Move)
            {
                // Detaches the source from its old parent, clears its base and flags it Changed,
                // so on save its dependency row is updated, inserted or deleted to match where it
                // lands.
                source.Orphan();
                if (target == null)
                {
                    lv_Items.Nodes.Add(source);
                    mTemplates.Add(source);
                    return;
                }
                target.AddDep(source);
                // mTemplates holds only roots, so a moved node leaves it once it has a parent.
                mTemplates.Remove(source);   // Children, if any, will be preserved
            }
        }

        /// <summary>
        /// Refreshes the allowed drop effect as the drag enters the tree; DragOver below does the
        /// same while it moves.
        /// </summary>
        private void lv_Items_DragEnter(object sender, DragEventArgs e)
        {
            HQ.DevSupport.VALMEMEXDragDrop.SetEffect(e, PrimaryKey.EOwner.eChecklistItem, false);
        }

        private void lv_Items_DragLeave(object sender, System.EventArgs e)
        {
        }

        private void lv_Items_DragOver(object sender, DragEventArgs e)
        {
            HQ.DevSupport.VALMEMEXDragDrop.SetEffect(e, PrimaryKey.EOwner.eChecklistItem, false);
        }

        /// <summary>
        /// Escape cancels the drag, and anything else lets it continue.
        /// </summary>
        private void lv_Items_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
                return;
            }
            e.Action = DragAction.Continue;
        }

        /// <summary>
        /// Records the press so that MouseMoved can later tell a drag from a click; MouseUp updates
        /// the same state.
        /// </summary>
        private void lv_Items_MouseDown(object sender, MouseEventArgs e)
        {
            mDragDropData = DevSupport.VALMEMEXDragDrop.MouseDown(e);
        }

        private void lv_Items_MouseUp(object sender, MouseEventArgs e)
        {
            mDragDropData = DevSupport.VALMEMEXDragDrop.MouseUp(mDragDropData, e);
        }

        /// <summary>
        /// Starts a drag that carries the selected template's key, not the key of the node under
        /// the pointer, and drags nothing when no template is selected. Copy, Move and Link are
        /// offered, and lv_Items_DragDrop acts on the effect the drop settles on.
        /// </summary>
        private void lv_Items_MouseMove(object sender, MouseEventArgs e)
        {
            if(mCurTemplate == null)
            {
                return;
            }
            if (DevSupport.VALMEMEXDragDrop.MouseMoved(mDragDropData, e))
            {
                DevSupport.VALMEMEXDragDrop dd = new DevSupport.VALMEMEXDragDrop(this, PrimaryKey.EOwner.eChecklistItem, mCurTemplate.Key);
                DoDragDrop(dd, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
            }
        }

        /// <summary>
        /// Opens ChecklistAutoCompleteOptions for the selected template's key; its dialog result is
        /// not read.
        /// </summary>
        private void b_ACOptions_Click(object sender, EventArgs e)
        {
            if (mCurTemplate == null)
            {
                return;
            }
            ChecklistAutoCompleteOptions co = new ChecklistAutoCompleteOptions(mConnMgr, mCurTemplate.Key);
            co.ShowDialog(this);
        }

        /// <summary>
            /// Clean up any resources being used.
            /// </summary>
            protected override void Dispose( bool disposing )
        {
            // The designer components are released only on explicit disposal, not from the
            // finalizer path.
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
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChecklistEditor));
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.l_Scope = new System.Windows.Forms.Label();
            this.b_AddTop = new System.Windows.Forms.Button();
            this.b_AddSub = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.b_ACOptions = new System.Windows.Forms.Button();
            this.c_Automatic = new System.Windows.Forms.CheckBox();
            this.c_Manual = new System.Windows.Forms.CheckBox();
            this.c_Deprecated = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.l_LimitToExaminer = new System.Windows.Forms.Label();
            this.b_LimitToExaminer = new System.Windows.Forms.Button();
            this.l_LimitToDivision = new System.Windows.Forms.Label();
            this.l_LimitToUser = new System.Windows.Forms.Label();
            this.b_LimitToDivision = new System.Windows.Forms.Button();
            this.b_LimitToUser = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.cb_RespParty = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.t_DuePeriod = new System.Windows.Forms.TextBox();
            this.cb_DueType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rb_OnHold = new System.Windows.Forms.RadioButton();
            this.rb_Cancelled = new System.Windows.Forms.RadioButton();
            this.rb_Failed = new System.Windows.Forms.RadioButton();
            this.rb_Complete = new System.Windows.Forms.RadioButton();
            this.t_Descr = new System.Windows.Forms.TextBox();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lv_Items = new System.Windows.Forms.TreeView();
            this.il_Checklist = new System.Windows.Forms.ImageList(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // l_Scope
            // 
            resources.ApplyResources(this.l_Scope, "l_Scope");
            this.l_Scope.Name = "l_Scope";
            // 
            // b_AddTop
            // 
            resources.ApplyResources(this.b_AddTop, "b_AddTop");
            this.b_AddTop.Name = "b_AddTop";
            this.b_AddTop.UseVisualStyleBackColor = true;
            this.b_AddTop.Click += new System.EventHandler(this.b_AddTop_Click);
            // 
            // b_AddSub
            // 
            resources.ApplyResources(this.b_AddSub, "b_AddSub");
            this.b_AddSub.Name = "b_AddSub";
            this.b_AddSub.UseVisualStyleBackColor = true;
            this.b_AddSub.Click += new System.EventHandler(this.b_AddSub_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.b_ACOptions);
            this.groupBox1.Controls.Add(this.c_Automatic);
            this.groupBox1.Controls.Add(this.c_Manual);
            this.groupBox1.Controls.Add(this.c_Deprecated);
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.cb_RespParty);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.t_DuePeriod);
            this.groupBox1.Controls.Add(this.cb_DueType);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Controls.Add(this.t_Descr);
            this.groupBox1.Controls.Add(this.t_Name);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // b_ACOptions
            // 
            resources.ApplyResources(this.b_ACOptions, "b_ACOptions");
            this.b_ACOptions.Name = "b_ACOptions";
            this.b_ACOptions.UseVisualStyleBackColor = true;
            this.b_ACOptions.Click += new System.EventHandler(this.b_ACOptions_Click);
            // 
            // c_Automatic
            // 
            resources.ApplyResources(this.c_Automatic, "c_Automatic");
            this.c_Automatic.Name = "c_Automatic";
            this.c_Automatic.UseVisualStyleBackColor = true;
            this.c_Automatic.CheckedChanged += new System.EventHandler(this.c_Automatic_CheckedChanged);
            // 
            // c_Manual
            // 
            resources.ApplyResources(this.c_Manual, "c_Manual");
            this.c_Manual.Name = "c_Manual";
            this.c_Manual.UseVisualStyleBackColor = true;
            this.c_Manual.CheckedChanged += new System.EventHandler(this.c_Manual_CheckedChanged);
            // 
            // c_Deprecated
            // 
            resources.ApplyResources(this.c_Deprecated, "c_Deprecated");
            this.c_Deprecated.Name = "c_Deprecated";
            this.c_Deprecated.UseVisualStyleBackColor = true;
            this.c_Deprecated.CheckedChanged += new System.EventHandler(this.c_Deprecated_CheckedChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.l_LimitToExaminer);
            this.groupBox3.Controls.Add(this.b_LimitToExaminer);
            this.groupBox3.Controls.Add(this.l_LimitToDivision);
            this.groupBox3.Controls.Add(this.l_LimitToUser);
            this.groupBox3.Controls.Add(this.b_LimitToDivision);
            this.groupBox3.Controls.Add(this.b_LimitToUser);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // l_LimitToExaminer
            // 
            resources.ApplyResources(this.l_LimitToExaminer, "l_LimitToExaminer");
            this.l_LimitToExaminer.Name = "l_LimitToExaminer";
            // 
            // b_LimitToExaminer
            // 
            resources.ApplyResources(this.b_LimitToExaminer, "b_LimitToExaminer");
            this.b_LimitToExaminer.Name = "b_LimitToExaminer";
            this.b_LimitToExaminer.UseVisualStyleBackColor = true;
            this.b_LimitToExaminer.Click += new System.EventHandler(this.b_LimitToExaminer_Click);
            // 
            // l_LimitToDivision
            // 
            resources.ApplyResources(this.l_LimitToDivision, "l_LimitToDivision");
            this.l_LimitToDivision.Name = "l_LimitToDivision";
            // 
            // l_LimitToUser
            // 
            resources.ApplyResources(this.l_LimitToUser, "l_LimitToUser");
            this.l_LimitToUser.Name = "l_LimitToUser";
            // 
            // b_LimitToDivision
            // 
            resources.ApplyResources(this.b_LimitToDivision, "b_LimitToDivision");
            this.b_LimitToDivision.Name = "b_LimitToDivision";
            this.b_LimitToDivision.UseVisualStyleBackColor = true;
            this.b_LimitToDivision.Click += new System.EventHandler(this.b_LimitToDivision_Click);
            // 
            // b_LimitToUser
            // 
            resources.ApplyResources(this.b_LimitToUser, "b_LimitToUser");
            this.b_LimitToUser.Name = "b_LimitToUser";
            this.b_LimitToUser.UseVisualStyleBackColor = true;
            this.b_LimitToUser.Click += new System.EventHandler(this.b_LimitToUser_Click);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // cb_RespParty
            // 
            resources.ApplyResources(this.cb_RespParty, "cb_RespParty");
            this.cb_RespParty.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_RespParty.FormattingEnabled = true;
            this.cb_RespParty.Items.AddRange(new object[] {
            resources.GetString("cb_RespParty.Items"),
            resources.GetString("cb_RespParty.Items1"),
            resources.GetString("cb_RespParty.Items2")});
            this.cb_RespParty.Name = "cb_RespParty";
            this.cb_RespParty.SelectedIndexChanged += new System.EventHandler(this.cb_RespParty_SelectedIndexChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // t_DuePeriod
            // 
            resources.ApplyResources(this.t_DuePeriod, "t_DuePeriod");
            this.t_DuePeriod.Name = "t_DuePeriod";
            this.t_DuePeriod.TextChanged += new System.EventHandler(this.t_DuePeriod_TextChanged);
            // 
            // cb_DueType
            // 
            resources.ApplyResources(this.cb_DueType, "cb_DueType");
            this.cb_DueType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_DueType.FormattingEnabled = true;
            this.cb_DueType.Items.AddRange(new object[] {
            resources.GetString("cb_DueType.Items"),
            resources.GetString("cb_DueType.Items1"),
            resources.GetString("cb_DueType.Items2"),
            resources.GetString("cb_DueType.Items3"),
            resources.GetString("cb_DueType.Items4"),
            resources.GetString("cb_DueType.Items5"),
            resources.GetString("cb_DueType.Items6"),
            resources.GetString("cb_DueType.Items7"),
            resources.GetString("cb_DueType.Items8")});
            this.cb_DueType.Name = "cb_DueType";
            this.cb_DueType.SelectedIndexChanged += new System.EventHandler(this.cb_DueType_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.rb_OnHold);
            this.groupBox2.Controls.Add(this.rb_Cancelled);
            this.groupBox2.Controls.Add(this.rb_Failed);
            this.groupBox2.Controls.Add(this.rb_Complete);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // rb_OnHold
            // 
            resources.ApplyResources(this.rb_OnHold, "rb_OnHold");
            this.rb_OnHold.Name = "rb_OnHold";
            this.rb_OnHold.TabStop = true;
            this.rb_OnHold.UseVisualStyleBackColor = true;
            this.rb_OnHold.CheckedChanged += new System.EventHandler(this.rb_OnHold_CheckedChanged);
            // 
            // rb_Cancelled
            // 
            resources.ApplyResources(this.rb_Cancelled, "rb_Cancelled");
            this.rb_Cancelled.Name = "rb_Cancelled";
            this.rb_Cancelled.TabStop = true;
            this.rb_Cancelled.UseVisualStyleBackColor = true;
            this.rb_Cancelled.CheckedChanged += new System.EventHandler(this.rb_Cancelled_CheckedChanged);
            // 
            // rb_Failed
            // 
            resources.ApplyResources(this.rb_Failed, "rb_Failed");
            this.rb_Failed.Name = "rb_Failed";
            this.rb_Failed.TabStop = true;
            this.rb_Failed.UseVisualStyleBackColor = true;
            this.rb_Failed.CheckedChanged += new System.EventHandler(this.rb_Failed_CheckedChanged);
            // 
            // rb_Complete
            // 
            resources.ApplyResources(this.rb_Complete, "rb_Complete");
            this.rb_Complete.Name = "rb_Complete";
            this.rb_Complete.TabStop = true;
            this.rb_Complete.UseVisualStyleBackColor = true;
            this.rb_Complete.CheckedChanged += new System.EventHandler(this.rb_Complete_CheckedChanged);
            // 
            // t_Descr
            // 
            resources.ApplyResources(this.t_Descr, "t_Descr");
            this.t_Descr.Name = "t_Descr";
            this.t_Descr.TextChanged += new System.EventHandler(this.t_Descr_TextChanged);
             // 
            // t_Name
            // 
            resources.ApplyResources(this.t_Name, "t_Name");
            this.t_Name.Name = "t_Name";
            this.t_Name.TextChanged += new System.EventHandler(this.t_Name_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lv_Items
            // 
            resources.ApplyResources(this.lv_Items, "lv_Items");
            this.lv_Items.AllowDrop = true;
            this.lv_Items.FullRowSelect = true;
            this.lv_Items.HideSelection = false;
            this.lv_Items.ImageList = this.il_Checklist;
            this.lv_Items.Name = "lv_Items";
            this.lv_Items.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.lv_Items_AfterSelect);
            this.lv_Items.DragDrop += new DragEventHandler(this.lv_Items_DragDrop);
            this.lv_Items.DragEnter += new DragEventHandler(this.lv_Items_DragEnter);
            this.lv_Items.DragOver += new DragEventHandler(this.lv_Items_DragOver);
            this.lv_Items.DragLeave += new System.EventHandler(this.lv_Items_DragLeave);
            this.lv_Items.QueryContinueDrag += new QueryContinueDragEventHandler(this.lv_Items_QueryContinueDrag);
            this.lv_Items.MouseDown += new MouseEventHandler(this.lv_Items_MouseDown);
            this.lv_Items.MouseMove += new MouseEventHandler(this.lv_Items_MouseMove);
            this.lv_Items.MouseUp += new MouseEventHandler(this.lv_Items_MouseUp);
            // 
            // il_Checklist
            // 
            this.il_Checklist.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Checklist.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Checklist.ImageStream")));
            this.il_Checklist.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Checklist.Images.SetKeyName(0, "user.png");
            this.il_Checklist.Images.SetKeyName(1, "confirm.png");
            this.il_Checklist.Images.SetKeyName(2, "delete.png");
            this.il_Checklist.Images.SetKeyName(3, "subtract.png");
            this.il_Checklist.Images.SetKeyName(4, "checklist.png");
            this.il_Checklist.Images.SetKeyName(5, "task.png");
            this.il_Checklist.Images.SetKeyName(6, "date.png");
            this.il_Checklist.Images.SetKeyName(7, "alert.png");
            this.il_Checklist.Images.SetKeyName(8, "inconclusive.bmp");
            this.il_Checklist.Images.SetKeyName(9, "arrow.png");
            // 
            // ChecklistEditor
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.Controls.Add(this.lv_Items);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.b_AddSub);
            this.Controls.Add(this.b_AddTop);
            this.Controls.Add(this.l_Scope);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Name = "ChecklistEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
