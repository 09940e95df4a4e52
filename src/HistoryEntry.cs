/*
 * Shows one history record read-only. The constructor stores the connection and record key, then
 * LoadData queries the history table by that key and fills the description, comment, event text
 * and date controls. If no row matches, the controls keep their designer defaults.
 */
using System;
using System.Windows.Forms;

namespace HQ
{
	public class HistoryEntry : Form
	{
		private ConnMgr					mConnMgr;
		/// <summary>
		/// Key of the history row to show; LoadData adds its where parameters to the query.
		/// </summary>
		private PrimaryKey				mHistoryKey;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private DateTimePicker dt_Date;
		private TextBox t_Descr;
		private TextBox t_Comments;
		private TextBox t_Event;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container			components;

		public HistoryEntry(ConnMgr inConnMgr, PrimaryKey inHistoryKey)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mHistoryKey = inHistoryKey;

			// Must run after InitializeComponent, because it writes into the controls that call
			// creates.
			LoadData();
		}
		protected void LoadData()
		{
			string sql = "SELECT * FROM history WHERE " + PrimaryKey.WhereClause;
			Query	query = new Query(mConnMgr, sql, "history");
			mHistoryKey.AddWhereParms(query);
			System.Data.DataTable table = query.Run();
			query.Close();

			if(table.Rows.Count == 0)
			{
				return;
			}

			System.Data.DataRow	row = table.Rows[0];
			t_Descr.Text = row["Descr"]		as string;
			t_Comments.Text = row["Comment"] as string;
			// The stored integer event code is cast to the event enum, and Employee.EventMessage
			// turns it into display text.
			Employee.EEvents	lEvent = (Employee.EEvents)(int) row["Event"];
			t_Event.Text = Employee.EventMessage(lEvent);

			System.DateTime	date = (System.DateTime) row["Date"];
			dt_Date.Value = date;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoryEntry));
			this.label1 = new System.Windows.Forms.Label();
			this.dt_Date = new System.Windows.Forms.DateTimePicker();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.t_Descr = new System.Windows.Forms.TextBox();
			this.t_Comments = new System.Windows.Forms.TextBox();
			this.t_Event = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// dt_Date
			// 
			resources.ApplyResources(this.dt_Date, "dt_Date");
			this.dt_Date.Name = "dt_Date";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// t_Descr
			// 
			resources.ApplyResources(this.t_Descr, "t_Descr");
			this.t_Descr.Name = "t_Descr";
			this.t_Descr.ReadOnly = true;
			// 
			// t_Comments
			// 
			resources.ApplyResources(this.t_Comments, "t_Comments");
			this.t_Comments.Name = "t_Comments";
			this.t_Comments.ReadOnly = true;
			// 
			// t_Event
			// 
			resources.ApplyResources(this.t_Event, "t_Event");
			this.t_Event.Name = "t_Event";
			this.t_Event.ReadOnly = true;
			this.t_Event.TextChanged += new System.EventHandler(this.textBox3_TextChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// HistoryEntry
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.t_Event);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.t_Comments);
			this.Controls.Add(this.t_Descr);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.dt_Date);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HistoryEntry";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.HistoryEntry_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void HistoryEntry_Load(object sender, System.EventArgs e)
		{
		
		}

		private void textBox3_TextChanged(object sender, System.EventArgs e)
		{
		
		}
	}
}
