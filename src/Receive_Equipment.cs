/*
 * Adds a typed count to one equipment record's Quantity and Available. On save it reads the
 * current values, adds the entered number to both, writes them back, logs a received event, and
 * exposes the new totals through Quantity and Available. Blank or unparseable input counts as
 * zero: the dialog closes with OK, nothing is written, and both properties stay 0.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

namespace HQ
{
	public class Receive_Equipment : System.Windows.Forms.Form
	{
		/// <summary>
		/// Key of the equipment row; it is used for both the read and the update.
		/// </summary>
		private PrimaryKey mKey;
		private ConnMgr mConnMgr;
		/// <summary>
		/// These totals stay 0 unless a nonzero save succeeds; callers read them after an OK
		/// result.
		/// </summary>
		private int mQuantity;
		private int mAvailable;
		private System.Windows.Forms.Label l_Descr;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tb_Quantity;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		public Receive_Equipment(ConnMgr inConnMgr, PrimaryKey inKey, string inDescr)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr=inConnMgr;
			mKey=inKey;
			l_Descr.Text="Receive "+inDescr;

			new DigitFilter(tb_Quantity);
		}

		public int Quantity {get{return mQuantity;}}
		public int Available {get{return mAvailable;}}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Receive_Equipment));
			this.l_Descr = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.tb_Quantity = new System.Windows.Forms.TextBox();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// l_Descr
			// 
			resources.ApplyResources(this.l_Descr, "l_Descr");
			this.l_Descr.Name = "l_Descr";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// tb_Quantity
			// 
			resources.ApplyResources(this.tb_Quantity, "tb_Quantity");
			this.tb_Quantity.Name = "tb_Quantity";
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// Receive_Equipment
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.tb_Quantity);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.l_Descr);
			this.Name = "Receive_Equipment";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Reads the stored counts before parsing the input, so even a zero entry costs one query.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			string SQL="SELECT Quantity, Available FROM equipment WHERE "+PrimaryKey.WhereClause;
			Query Qy=new Query(mConnMgr,SQL,"equipment",false);
			mKey.AddWhereParms(Qy);
			DataTable Tb=Qy.Run();
			Qy.Close();

			DataRow Row=Tb.Rows[0];

			int Additional=0;
			// Any input that fails to parse, such as an empty box or digits beyond the int range,
			// leaves Additional at 0.
			try{Additional=int.Parse(tb_Quantity.Text);}
			catch
			{
			}
			if(Additional==0)
			{
				DialogResult=DialogResult.OK;
				Close();
				return;
			}

			int Quantity=(int)Row["Quantity"];
			int Available=(int)Row["Available"];

			// Example: stored Quantity 10 and Available 4, with 3 entered, become 13 and 7.
			Quantity+=Additional;
			Available+=Additional;

			SQL="UPDATE equipment SET Quantity=@Quantity, Available=@Available WHERE "+PrimaryKey.WhereClause;
			NonQuery NQy=new NonQuery(mConnMgr,SQL);
			mKey.AddWhereParms(NQy);
			NQy.AddInputParameter("@Quantity",Quantity);
			NQy.AddInputParameter("@Available",Available);
			NQy.Run();
			NQy.Close();

			// The history entry receives the new total Quantity, not the amount added.
			Equipment.AddHistoryEntry(mKey,mConnMgr,Equipment.EEvents.eReceived,Quantity,(string)null);

			mAvailable=Available;
			mQuantity=Quantity;

			DialogResult=DialogResult.OK;
			Close();
		}
	}
}
