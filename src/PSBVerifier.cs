/*
 * Lets a user look up a company by ID and view the page returned for it as indented text. The
 * search button uppercases the typed ID, and DoSearch downloads the page through HTMLHelper and
 * parses it into a tag tree. ProcessTag then walks that tree recursively to build the text shown
 * in the read-only details box.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	public class PSBVerifier : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_CompanyID;
		private System.Windows.Forms.Button b_Search;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_Details;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ListView lv_EmpDetails;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.ColumnHeader ch_HireDate;
		private System.Windows.Forms.ColumnHeader ch_Status;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PSBVerifier()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HQ.PSBVerifier));
			this.label1 = new System.Windows.Forms.Label();
			this.t_CompanyID = new System.Windows.Forms.TextBox();
			this.b_Search = new System.Windows.Forms.Button();
			this.t_Details = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.lv_EmpDetails = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_HireDate = new System.Windows.Forms.ColumnHeader();
			this.ch_Status = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_CompanyID
			// 
			resources.ApplyResources(this.t_CompanyID, "t_CompanyID");
			this.t_CompanyID.Name = "t_CompanyID";
			// 
			// b_Search
			// 
			resources.ApplyResources(this.b_Search, "b_Search");
			this.b_Search.Name = "b_Search";
			this.b_Search.Click += new System.EventHandler(this.b_Search_Click);
			// 
			// t_Details
			// 
			resources.ApplyResources(this.t_Details, "t_Details");
			this.t_Details.Name = "t_Details";
			this.t_Details.ReadOnly = true;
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
			// textBox1
			// 
			resources.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// lv_EmpDetails
			// 
			resources.ApplyResources(this.lv_EmpDetails, "lv_EmpDetails");
			this.lv_EmpDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.ch_Name,
																							 this.ch_HireDate,
																							 this.ch_Status});
			this.lv_EmpDetails.FullRowSelect = true;
			this.lv_EmpDetails.Name = "lv_EmpDetails";
			this.lv_EmpDetails.UseCompatibleStateImageBehavior = false;
			this.lv_EmpDetails.View = System.Windows.Forms.View.Details;
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// ch_HireDate
			// 
			resources.ApplyResources(this.ch_HireDate, "ch_HireDate");
			// 
			// ch_Status
			// 
			resources.ApplyResources(this.ch_Status, "ch_Status");
			// 
			// PSBVerifier
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lv_EmpDetails);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.t_Details);
			this.Controls.Add(this.t_CompanyID);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.b_Search);
			this.Controls.Add(this.label1);
			this.Name = "PSBVerifier";
			this.Load += new System.EventHandler(this.PSBVerifier_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void PSBVerifier_Load(object sender, System.EventArgs e)
		{
		
		}

		private void b_Search_Click(object sender, System.EventArgs e)
		{
			// The ID is uppercased before it goes into the request, so "abc12" and "ABC12" run the
			// same search.
			string completeID = t_CompanyID.Text.ToUpper();

			DoSearch( completeID );
		}

		/// <summary>
		/// Builds an indented listing of the tag's children, with one tab per level. For example,
		/// inLevel 2 prefixes each line with two tabs. Tag children print their TagData and, unless
		/// they are standalone, recurse at inLevel + 1. Plain string children print at the current
		/// indent, and children of any other type are skipped.
		/// </summary>
		protected string ProcessTag( HTMLHelper.HTMLTag inTag, int inLevel )
		{
			string inden = "";

			for ( int lp = 0; lp < inLevel; lp++ )
				inden += "\t";
			
			string ret = "";
			
			ArrayList list = inTag.Elements;

			// A tag with no element list adds nothing, and this check is what ends the recursion.
			if ( list == null )
				return ret;

            foreach ( object element in list )
			{
				if ( element is HTMLHelper.HTMLTag )
				{
					HTMLHelper.HTMLTag htag = element as HTMLHelper.HTMLTag;

					string fixed_string = htag.TagData;
					// Puts the indent in front of each embedded line break, so with one tab
					// "a\r\nb" becomes "a\t\r\nb".
					fixed_string = fixed_string.Replace( "\r\n", inden + "\r\n" );
					ret += inden + fixed_string + "\r\n";
				
					if ( ! htag.Standalone() )
						ret += ProcessTag( htag, inLevel + 1 );
				}
				else
				{
					if ( (element is string) )
						ret += inden + (element as string) + "\r\n";
				}
			}

			return ret;
		}

		protected void DoSearch( string inCompanyID )
		{
			System.Net.WebClient wc = new System.Net.WebClient();

			string url = "http://www.txdps.state.tx.us/psb/company/company_details.aspx?id=" + inCompanyID;

			string text = HTMLHelper.Download( url );

			// When the download returns null, the details box keeps whatever text it showed
			// before.
			if ( text == null )
				return;

			HTMLHelper.HTMLTag top = HTMLHelper.ConvertHTML( text );

			string ret = ProcessTag( top, 0 );

			t_Details.Text = ret;

			// Runs only after the details box has been filled.
			HTMLHelper.HTMLTableTag.ExtractTables( top, true );
		}
	}
}
