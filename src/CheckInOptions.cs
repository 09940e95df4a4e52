/*
 * Dialog that lets the user pick a document category, stored as a server value, and a scan folder,
 * stored as a local setting, each under a key the caller passes in. The constructor fills the
 * combo from the doctypes table and then preselects the stored category and path. Save writes both
 * values back through the ConnMgr and closes with OK. A null doc-type key disables the category
 * part for both loading and saving.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	public partial class CheckInOptions : System.Windows.Forms.Form
	{

		private ConnMgr mConnMgr;
		private string mDocTypeKey;
		private string mScanPathKey;

		public CheckInOptions( ConnMgr inConnMgr, string inTitle, string inDocTypeKey, string inScanPathKey )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//
			// Initialize local vars
			//
			mConnMgr = inConnMgr;
			this.Text = inTitle;
			mScanPathKey = inScanPathKey;
			mDocTypeKey = inDocTypeKey;
			if ( mDocTypeKey == null )
			{
				this.cb_Category.Enabled = false;
			}
			else
			{
				LoadCategories();
			}

			// This must run after LoadCategories, because the stored category is preselected by
			// matching items already in the combo.
			LoadCurrentSettings();
		}

		private void LoadCurrentSettings()
		{

			//
			// load the server settings
			//
			string vDocType 
				= mDocTypeKey == null ? null : mConnMgr.GetServerValue( mDocTypeKey, null, false );
			if ( vDocType != null )
			{
				// The stored value must parse as a long or this throws. If no item's index
				// matches, the combo stays unselected.
				long vPK = long.Parse( vDocType );
				foreach( PKListItem vItem in this.cb_Category.Items )
				{
					if ( vItem.Key.Index == vPK )
					{
						this.cb_Category.SelectedItem = vItem;
						break;
					}
				}
			}

			//
			// load local settings
			//			
			string vPath = mConnMgr.ReadLocalSetting( mScanPathKey, null );
			if ( vPath != null )
			{
				this.t_IDPath.Text = vPath;
				// Seeding the browser makes Browse open at the saved folder.
				this.fb_IDPath.SelectedPath = vPath;
			}
		}

		private void LoadCategories()
		{
			//
			// load from db
			//
			string vQuery = "SELECT PK_Index, Descr FROM doctypes"
				+ " WHERE Deprecated=@Deprecated"
				+ "   AND Category=@Category"
				+ " ORDER BY Descr";
			Query vQ = new Query( mConnMgr, vQuery, "doctypes", false );
			vQ.AddInputParameter( "@Deprecated", false );
			// Only rows that are not deprecated and are in category 1 are listed, sorted by
			// description.
			vQ.AddInputParameter( "@Category", 1 );
			DataTable vTbl = vQ.Run();
			vQ.Close();

			//
			// add rows to combo
			//
			foreach( DataRow vRow in vTbl.Rows )
			{
				PKListItem vItem = new PKListItem( vRow, vRow["Descr"] as string );
				this.cb_Category.Items.Add( vItem );
			}
		}

		private void b_Browse_Click(object sender, System.EventArgs e)
		{
			//
			// run the form
			//
			if ( this.fb_IDPath.ShowDialog( this ) == DialogResult.Cancel )
				return;

			//
			// Save to the field
			//
			this.t_IDPath.Text = this.fb_IDPath.SelectedPath;
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{

			//
			// server settings
			// 
			if ( mDocTypeKey != null )
			{
				PKListItem vCategory = this.cb_Category.SelectedItem as PKListItem;
				if ( vCategory == null )
				{
					// With no category selected, the server value is cleared to null.
					mConnMgr.SetServerValue( mDocTypeKey, null );
				}
				else
				{
					mConnMgr.SetServerValue( mDocTypeKey
						, vCategory.Key.Index.ToString() );
				}
			}

			//
			// Local Settings
			//
			mConnMgr.SaveLocalSetting( mScanPathKey, this.t_IDPath.Text );

			//
			// Shut Down
			//
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}

}
