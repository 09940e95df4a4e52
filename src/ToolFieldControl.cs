/*
 * Acts as the toolbar entry that manages fields rather than creating them: clicking opens a menu
 * to clear all fields, save the current layout as a template, or apply a saved one. Templates live
 * in doctemplates, with one doctemplatefld row per field, and are filtered by the owner key and
 * owner type given to LoadSavedTemplates. Saving writes every element that has a creating tool,
 * and applying asks the target for each tool by ID and name so it can recreate the elements.
 * LoadSavedTemplates must be called before the menu exists; until then clicking does nothing.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

namespace HQ
{
	/// <summary>
	/// The field manager tool: clears fields and saves or applies field templates
	/// </summary>
	class ToolFieldControl : ToolElementBase
	{
		private PrimaryKey mOwnerKey;
		private PrimaryKey.EOwner mOwner;
		/// <summary>
		/// No default text is passed, so the menu has no restore item at its top.
		/// </summary>
		public ToolFieldControl(ConnMgr inConnMgr, Panel inParent, Image inImage, EditablePictureBox inTarget)
			: base(inConnMgr, HQ.DocumentSup.DocumentLocalization.s_FieldMgr, -999999, inParent, inImage, inTarget, null)
		{
		}
		public void LoadSavedTemplates(PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner)
		{
			mOwner = inOwner;
			mOwnerKey = inOwnerKey;
			LoadSavedTemplates();
		}
		private void LoadSavedTemplates()
		{
			// Resets the menu so it can be rebuilt after each save.
			ClearAlternateItems();
			AddAlternateItem(CTranslator.TranslateInternal("s_MIClearAllFields", "Clear All Fields"), "clear");
			AddAlternateItem(CTranslator.TranslateInternal("s_MISaveTemplate", "Save Template"), "save");

			// Lists templates of the current user or with no user, for this owner reference or
			// none, and the given owner type.
			string aQuery = "SELECT PK_Index, Name FROM doctemplates WHERE (FK_User=@FK_User OR FK_User IS NULL)   AND (FKRef IS NULL OR FKRef=@FKRef) AND FORef=@FORef";
			Query aQry = new Query(mConnMgr, aQuery, "doctemplates",false);
			aQry.AddInputParameter("@FK_User", mConnMgr.UserKey);
			aQry.AddInputParameter("@FKRef", mOwnerKey);
			aQry.AddInputParameter("@FORef", (int)mOwner);
			DataTable aTable = aQry.Run();
			aQry.Close();
			// A separator item is added only when at least one template exists; its data "sep" is
			// ignored when chosen.
			if(aTable.Rows.Count > 0)
				AddAlternateItem("-", "sep");
			foreach (DataRow aRow in aTable.Rows)
			{
				long aKey = (long)aRow["PK_Index"];
				// The template's key is kept as text in the item data and parsed back into a
				// PrimaryKey when applied.
				AddAlternateItem(aRow["Name"] as string, aKey.ToString());
			}			
		}

		protected override void DoClick()
		{
			// Clicking shows the menu below the label instead of creating an element.
			if(ContextMenuStrip == null)
				return;
			ContextMenuStrip.Show(this, new Point(0, Height));
		}
		protected override void DoContextMenu(PKMenuItem<string> mi)
		{
			switch(mi.Data)
			{
			case "clear":
				DoClear();
				break;
			case "save":
				DoSave();
				break;
			case "sep":
				break;
			// Any data that is not a command is taken as a template key.
			default:
				ApplyTemplate(mi.Data);
				break;
			}
		}

		public void ClearAllFields()
		{
			mTarget.ClearAllElements();
		}

		protected void DoClear()
		{
			if(MessageBox.Show(mTarget, CTranslator.TranslateInternal("s_ClearAllFieldsConf", "Are you sure you want to clear all fields from this document? This cannot be undone."), CTranslator.TranslateInternal("s_ClearAllFieldsTitle","Clear All Fields"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
				return;
			mTarget.ClearAllElements();
		}

		protected void DoSave()
		{
			// Holding Shift saves a global template, stored with no user.
			bool tGlobal = HQ.App.Utilities.IsShiftKeyDown();

			GetString tDlg = new GetString(GetString.EButtonStyle.eOKCancel,
				CTranslator.TranslateInternal("s_SaveTemplateConfTitle", "Save Template"),
				CTranslator.TranslateInternal("s_SaveTemplateConf", "Enter the name for this template"),
				CTranslator.TranslateInternal("s_DefTemplateName", "My Template"));
			if(tDlg.ShowDialog(mTarget) == DialogResult.Cancel)
				return;

			SaveTemplate(tDlg.String, tGlobal);
			// The menu is rebuilt so the new template appears.
			LoadSavedTemplates();
		}

		public void UseTemplate(string inName)
		{
			if(ContextMenuStrip == null)
				return;
			// Matches menu text exactly; the first match is applied and a missing name does
			// nothing.
			foreach(PKMenuItem<string> tPMenu in ContextMenuStrip.Items)
			{
				if(tPMenu.Text == inName)
				{
					ApplyTemplate(tPMenu.Data);
					return;
				}
			}
		}
		protected void ApplyTemplate(string inKey)
		{
			ApplyTemplate(new PrimaryKey(inKey, PrimaryKey.EOwner.eUnknown));
		}
		protected void SaveTemplate(string inName, bool inGlobal)
		{
			// The header and all field rows are sent between BEGIN and COMMIT on one command
			// object.
			string aCmdText = "BEGIN";
			NonQuery aCmd = new NonQuery(mConnMgr, aCmdText);
			aCmd.Run();

			aCmdText = "INSERT doctemplates SET Name=@Name, FK_User=@FK_User, FKRef=@FKRef, FORef=@FORef";
			aCmd.Reset(aCmdText);
			aCmd.AddInputParameter("@Name", inName);
			aCmd.AddInputParameter("@FK_User", inGlobal ? null : mConnMgr.UserKey);
			aCmd.AddInputParameter("@FKRef", mOwnerKey);
			aCmd.AddInputParameter("@FORef", (int)mOwner);
			PrimaryKey aKey = aCmd.Run("doctemplates");

			aCmdText = "INSERT doctemplatefld SET X=@X, Y=@Y, Width=@Width, Height=@Height, Font=@Font,FK_DocTemplates=@FK_DocTemplates, Page=@Page, FieldID=@FieldID, FieldName=@FieldName";
			foreach(EditablePictureBox.PageInfo tPageInfo in mTarget.Pages)
			{
				foreach(PageElement tElem in tPageInfo.mElements)
				{
					// Elements with no creating tool cannot be recreated from a template and are
					// skipped.
					if(tElem.Creator == null)
						continue;
					string tFont = null;
					// The font is stored only when it differs from the default, as
					// Name|Family|Size|Style, for example "Arial|Arial|12|1".
					if(tElem.Font != PageElement.GetDefaultFont())
						tFont = string.Format("{0}|{1}|{2}|{3}", tElem.Font.Name, tElem.Font.FontFamily.Name, tElem.Font.Size, (int)tElem.Font.Style);
					aCmd.Reset(aCmdText);
					aCmd.AddInputParameter("@FK_DocTemplates", aKey);
					aCmd.AddInputParameter("@Page", tPageInfo.mIndex);
					aCmd.AddInputParameter("@FieldID", tElem.Creator.ID);
					aCmd.AddInputParameter("@FieldName", tElem.Creator.Text);
					aCmd.AddInputParameter("@X", tElem.Location.X);
					aCmd.AddInputParameter("@Y", tElem.Location.Y);
					aCmd.AddInputParameter("@Width", tElem.Size.Width);
					aCmd.AddInputParameter("@Height", tElem.Size.Height);
					aCmd.AddInputParameter("@Font", tFont);
					aCmd.Run();
				}
			}
			aCmdText = "COMMIT";
			aCmd.Reset(aCmdText);
			aCmd.Run();
			aCmd.Close();
		}

		protected void ApplyTemplate(PrimaryKey inKey)
		{
			// A null key does nothing.
			if(inKey == null)
				return;
			string aQuery = "SELECT * FROM doctemplatefld WHERE FK_DocTemplates=@FK_DocTemplates";
			Query aQry = new Query(mConnMgr, aQuery, "doctemplatefld",false);
			aQry.AddInputParameter("@FK_DocTemplates",inKey);
			DataTable aTable = aQry.Run();
			aQry.Close();

			SigElement aLastSig = null;
			foreach(DataRow aRow in aTable.Rows)
			{
				int tID = (int)aRow["FieldID"];
				string tName = aRow["FieldName"] as string;
				// Rows whose tool cannot be found by ID and name are skipped.
				ToolElementBase aT = mTarget.FindTool(tID, tName);
				if(aT == null)
					continue;
				Point tLocation = new Point((int)aRow["X"],(int)aRow["Y"]);
				Size tSize = new Size((int)aRow["Width"], (int)aRow["Height"]);
				PageElement tElem = aT.CreateElement(mTarget, tLocation);
				if(tElem != null)
				{
					// Remembers the first signature element created so it gets the focus and an
					// open pad after all fields are placed.
					if(aLastSig == null)
						aLastSig = tElem as SigElement;
					tElem.Size = tSize;
					if(!aRow.IsNull("Font"))
					{
						// Reads the family, size and style fields written by SaveTemplate;
						// "Arial|Arial|12|1" gives Arial, 12, style 1.
						string[] tFontData = (aRow["Font"] as string).Split(new char[] {'|'});
                        float tFontSize = float.Parse(tFontData[2]);
                        FontStyle tStyle = (FontStyle)int.Parse(tFontData[3]);
						Font tFont = new Font(tFontData[1], tFontSize, tStyle);
						tElem.Font = tFont;
					}
				}
			}
			if(aLastSig != null)
			{
				aLastSig.Focus();
				aLastSig.BeginEdit();
			}
		}
	}
}
