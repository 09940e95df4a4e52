/*
 * Shows a dialog for editing a list of test fringe values and writes them to the database. The
 * constructor stores the list and the lock flag, LoadData builds one label and text box per
 * text-type value, and the Save button copies each box's text back into its value object and marks
 * it Changed. The static Save then inserts or updates every new or changed value and may record
 * the text as a per-client default.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using static HQ.Tests;

namespace HQ
{
	public partial class EditTestFringe : Form
	{
		//================================================================================================================
		//	EditTestFringe()
		//================================================================================================================
		public EditTestFringe( List<TestFringeValue> inValues, bool inLocked )
		{
			InitializeComponent();

			mLocked = inLocked;
			mFringe = inValues;

			LoadData();
		}

		//================================================================================================================
		//	LoadData()
		//================================================================================================================
		private void LoadData()
		{
			// Rows start 5 pixels down and each row moves down by the text box height plus 5.
			int yPos = 5;

			foreach( TestFringeValue fringe in mFringe )
				if( fringe.Type == EFringeTypes.eText )
				{
					Label l = new Label();
					l.Text = fringe.Name;
					l.Location = new Point( 5, yPos );
					l.Width = 95;
					l.TextAlign = ContentAlignment.MiddleLeft;
					if( (fringe.Options & EFringeOptions.eMandatory) != 0 )
						l.ForeColor = Color.Red;
					p_Fringe.Controls.Add( l );

					TextBox t = new TextBox();
					t.Text = fringe.TextValue;
					t.Location = new Point( 100, yPos );
					// The box runs from x=100 to 10 pixels short of the panel's right edge, so a
					// 300-pixel panel gives a width of 190.
					t.Width = p_Fringe.Width - (t.Location.X + 10);
					t.ReadOnly = mLocked;
					// The Tag links the box to its value object, so b_Save_Click can write the
					// text back without a lookup.
					t.Tag = fringe;
					p_Fringe.Controls.Add( t );

					// Matching the label to the box height lines the MiddleLeft label text up with
					// the box text.
					l.Height = t.Height;

					yPos += t.Height + 5;
				}
		}

		//================================================================================================================
		//	b_Save_Click()
		//================================================================================================================
		private void b_Save_Click(object sender, EventArgs e)
		{
			foreach( Control c in p_Fringe.Controls )
			{
				TextBox t = c as TextBox;
				if( t != null )
				{
					TestFringeValue f = (TestFringeValue)t.Tag;
					f.TextValue = (f.Options & EFringeOptions.eUppercase) != 0 ? t.Text.ToUpper() : t.Text;
					// Every text box's value is marked Changed, whether or not its text differs.
					f.Changed = true;
				}
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		//================================================================================================================
		//	Save()
		//================================================================================================================
		static public void Save( ConnMgr inConnMgr, List<TestFringeValue> inValues, PrimaryKey inTestResultKey, PrimaryKey inClientKey )
		{
			string saveString = "testfringe SET FK_TestFringeTypes=@FK_TestFringeTypes, FK_TestResults=@FK_TestResults,TextValue=@TextValue";
			string insertString = "INSERT " + saveString;
			string updateString = "UPDATE " + saveString + " WHERE " + PrimaryKey.WhereClause;

			NonQuery s = new NonQuery( inConnMgr );

			foreach( TestFringeValue v in inValues )
				if( v.New || v.Changed )
				{
					// A null Key means no row exists yet, so the value is inserted; otherwise the
					// key supplies the WHERE parameters for an update.
					s.Reset( v.Key == null ? insertString : updateString );
					if( v.Key != null ) v.Key.AddWhereParms( s );
					s.AddInputParameter( "@FK_TestFringeTypes", v.FringeTypeKey );
					s.AddInputParameter( "@FK_TestResults", inTestResultKey );
					s.AddInputParameter( "@TextValue", v.TextValue );
					v.Key = s.Run( v.Key );
					v.Changed = false;

					// A client default is written only when a client key is given, the value has
					// eRecordDefs, and its text is non-null and differs from DefTextValue.
					if( inClientKey != null && (v.Options & EFringeOptions.eRecordDefs) != 0 && v.TextValue != null &&
							v.TextValue.CompareTo( v.DefTextValue ) != 0 )
					{
						s.Reset( "REPLACE testfringedefs SET FK_TestFringeTypes=@FK_TestFringeTypes, FK_Clients=@FK_Clients, " +
									"DefTextValue_Client=@DefTextValue" );
						s.AddInputParameter( "@FK_TestFringeTypes", v.FringeTypeKey );
						s.AddInputParameter( "@FK_Clients", inClientKey );
						s.AddInputParameter( "@DefTextValue", v.TextValue );
						s.Run();
					}
				}

			// One NonQuery is reused for every statement and closed once at the end.
			s.Close();
		}

		private bool mLocked = false;
		private List<TestFringeValue> mFringe = null;
	}
}
