/*
 * Lists every mytest_types row that has a complete first authorization, contract and client in a
 * details ListView, one item per row. Each item shows its scope, its one or two test labels, and
 * the reason, time bar and relationships taken from its linked mytest_elements. LoadData runs from
 * the constructor and again whenever the add or edit dialog closes with OK. The Edit button and a
 * double-click both go through DoEdit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Polygraphs
{
	public class AllaNor_DefTests : Form
	{
		#region Private Members

		private void LoadData()
		{
			lv_Tests.Items.Clear();

			// The INNER JOINs drop any type that lacks its first authorization, that
			// authorization's test type, contract or client. The second authorization is LEFT
			// JOINed, so it may be missing.
			string q = "SELECT mytest_types.PK_Index, Scope, mytest_types.Active, mytest_types.Descr," +
					"testtypes0.Name AS TestTypeName0, testtypes1.Name AS TestTypeName1," +
					"poly_auths0.EAC AS EAC0, poly_auths1.EAC AS EAC1,clients.Name AS ClientName " +
					"FROM mytest_types " +
					"INNER JOIN poly_auths AS poly_auths0 ON mytest_types.FK_PolyAuths0=poly_auths0.PK_Index " +
					"INNER JOIN testtypes AS testtypes0 ON poly_auths0.FK_TestTypes=testtypes0.PK_Index " +
					"LEFT JOIN poly_auths AS poly_auths1 ON mytest_types.FK_PolyAuths1=poly_auths1.PK_Index " +
					"LEFT JOIN testtypes AS testtypes1 ON poly_auths1.FK_TestTypes=testtypes1.PK_Index " +
					"INNER JOIN contracts ON poly_auths0.FK_Contracts=contracts.PK_Index " +
					"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index";
			Query dda = new Query(mConnMgr, q, "mytest_types", false);
			foreach (DataRow dr in dda.Run().Rows)
			{
				// These are reset for each type. If several elements share the Misconduct or
				// TimeBar category, the last one read wins. Elements in any other category are
				// ignored.
				string reason = "";
				string timeBar = "";
				string relationships = "";
				int j = 0;
				q = "SELECT mytest_defs.Descr, mytest_elements.Category,mytest_elements.Synonym, mytest_elements.Active, mytest_elements.Name " +
					"FROM mytest_defs INNER JOIN mytest_elements ON mytest_defs.FK_MyTestElements=mytest_elements.PK_Index " +
					"WHERE mytest_defs.FK_MyTestTypes=@FK_MyTestTypes ORDER BY mytest_defs.FK_MyTestTypes";

				dda.Reset(q);
				dda.AddInputParameter("@FK_MyTestTypes", dr["PK_Index"]);

				foreach (DataRow dr2 in dda.Run().Rows)
				{
					SelfTests.ECategory category = (SelfTests.ECategory)((int)dr2["Category"]);
					string type = dr2["Name"] as string;
					switch (category)
					{
						case SelfTests.ECategory.Misconduct:
							reason = type;
							break;
						case SelfTests.ECategory.TimeBar:
							timeBar = type;
							break;
						case SelfTests.ECategory.Relationship:
							// j counts the relationships so that a comma goes before each one
							// except the first. For example, A and then B gives "A, B".
							relationships += (j++ > 0 ? ", " + type : type);
							break;
					}
				}
				string tests = $"{dr["EAC0"]} - {dr["TestTypeName0"]}";
				// TestTypeName1 is null when the LEFT JOIN found no second authorization, so only
				// the first test is shown.
				if (!dr.IsNull("TestTypeName1"))
				{
					tests += $", {dr["EAC1"]} - {dr["TestTypeName1"]}";
				}
				// The order must match the columns added in InitializeComponent: Scope, TestType,
				// Reason, TimeBar, Relationships.
				string[] theTestCols = new string[]
					{
						((SelfTests.EScope)(int)dr["Scope"]).ToString(),
						tests,
						reason,
						timeBar,
						relationships
					};
				// DoEdit later casts the selected item back to PKListItem to read its Key.
				PKListItem test = new PKListItem(dr, theTestCols);
				lv_Tests.Items.Add(test);
			}

			dda.Close();
		}

		#endregion

		protected ConnMgr mConnMgr;
		private ListView lv_Tests;
		private ColumnHeader ch_Scope;
		private ColumnHeader ch_TestType;
		private ColumnHeader ch_Reason;
		private ColumnHeader ch_Relationships;
		private Button b_Edit;
		private Button b_Add;
		private ColumnHeader ch_TimeBar;
		private IContainer components;

		#region Public Methods

		public AllaNor_DefTests(ConnMgr inConnMgr)
		{
			// This must run before LoadData, which fills lv_Tests, the list created here.
			InitializeComponent();

			this.mConnMgr = inConnMgr;

			LoadData();
		}

		#endregion

		#region Event Handlers

		private void b_Add_Click(object sender, EventArgs e)
		{
			AllaNor_DefTest dt = new AllaNor_DefTest(this.mConnMgr);
			if (dt.ShowDialog(this) == DialogResult.OK)
			{
				LoadData();
			}
		}

		private void b_Edit_Click(object sender, EventArgs e)
		{
			DoEdit();
		}

		private void lv_Tests_DoubleClick(object sender, EventArgs e)
		{
			DoEdit();
		}

		private void DoEdit()
		{
			// Nothing happens without a selection. With several items selected, only the first is
			// edited.
			if (lv_Tests.SelectedItems.Count == 0)
			{
				return;
			}

			PKListItem gpkli = (PKListItem) lv_Tests.SelectedItems[0];
			AllaNor_DefTest mldt = new AllaNor_DefTest(this.mConnMgr, gpkli.Key);
			if (mldt.ShowDialog(this) == DialogResult.OK)
			{
				LoadData();
			}
		}

		#endregion


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AllaNor_DefTests));
            lv_Tests = new ListView();
            ch_Scope = new ColumnHeader();
            ch_TestType = new ColumnHeader();
            ch_Reason = new ColumnHeader();
            ch_TimeBar = new ColumnHeader();
            ch_Relationships = new ColumnHeader();
            b_Edit = new Button();
            b_Add = new Button();
            SuspendLayout();
            // 
            // lv_Tests
            // 
            resources.ApplyResources(lv_Tests, "lv_Tests");
            lv_Tests.Columns.AddRange(new ColumnHeader[] { ch_Scope, ch_TestType, ch_Reason, ch_TimeBar, ch_Relationships });
            lv_Tests.FullRowSelect = true;
            lv_Tests.Name = "lv_Tests";
            lv_Tests.UseCompatibleStateImageBehavior = false;
            lv_Tests.View = View.Details;
            lv_Tests.DoubleClick += new EventHandler(lv_Tests_DoubleClick);
            // 
            // ch_Scope
            // 
            resources.ApplyResources(ch_Scope, "ch_Scope");
            // 
            // ch_TestType
            // 
            resources.ApplyResources(ch_TestType, "ch_TestType");
            // 
            // ch_Reason
            // 
            resources.ApplyResources(ch_Reason, "ch_Reason");
            // 
            // ch_TimeBar
            // 
            resources.ApplyResources(ch_TimeBar, "ch_TimeBar");
            // 
            // ch_Relationships
            // 
            resources.ApplyResources(ch_Relationships, "ch_Relationships");
            // 
            // b_Edit
            // 
            resources.ApplyResources(b_Edit, "b_Edit");
            b_Edit.Name = "b_Edit";
            b_Edit.UseVisualStyleBackColor = true;
            b_Edit.Click += new EventHandler(b_Edit_Click);
            // 
            // b_Add
            // 
            resources.ApplyResources(b_Add, "b_Add");
            b_Add.Name = "b_Add";
            b_Add.UseVisualStyleBackColor = true;
            b_Add.Click += new EventHandler(b_Add_Click);
            // 
            // AllaNor_DefTests
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(b_Add);
            Controls.Add(b_Edit);
            Controls.Add(lv_Tests);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AllaNor_DefTests";
            ResumeLayout(false);

		}
		#endregion
	}
}
