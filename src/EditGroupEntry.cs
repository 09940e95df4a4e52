/*
 * Dialog that edits one group member's highlight color and a value for each custom field. It is
 * built through the async CreateEditGroupEntry factory because Prepare awaits checklist controls.
 * Prepare sets the title and color state, then adds one control per field to p_Items in
 * mCustomFields order. Save reads those controls back by index into the member, then tells the
 * owning GroupPanel whether the edit was kept or abandoned.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;



namespace HQ {
	public class EditGroupEntry : Form {
		List<Groups.Field> mCustomFields;
		Groups.GroupMem mMember;
		ConnMgr mConnMgr;

		GroupPanel mPanel=null;

		/// <summary>
		/// Chosen highlight color; null means no highlight, and the color picker maps White to
		/// null.
		/// </summary>
		Color? mColor=null;

		Button b_Save;
		Button b_Cancel;
		Panel p_Items;
		PictureBox pb_Color;
		ColorDialog colorDialog1;
		CheckBox c_Highlite;
		Syncfusion.Windows.Forms.ColorPickerButton cp_Highlight;

		System.ComponentModel.Container components;
		
		#region constructors
		/// <summary>
		/// The constructor is private, so callers use this factory, which awaits Prepare before
		/// returning the filled form.
		/// </summary>
		public static async Task<EditGroupEntry> CreateEditGroupEntry(ConnMgr inConnMgr,Groups.GroupMem inMember,List<Groups.Field> inCustomFields,GroupPanel inPanel) {
			var entry = new EditGroupEntry(inConnMgr,inMember,inCustomFields,inPanel);
			await entry.Prepare();
			return entry;
		}

		private EditGroupEntry(ConnMgr inConnMgr,Groups.GroupMem inMember,List<Groups.Field> inCustomFields,GroupPanel inPanel) {
			InitializeComponent();

            // Created in code outside InitializeComponent. It starts on the member's color, or
            // White when the member has none.
            this.cp_Highlight = new Syncfusion.Windows.Forms.ColorPickerButton();
            this.cp_Highlight.Text = "Highlight";
            this.cp_Highlight.Location = new System.Drawing.Point(33, 86);
            this.cp_Highlight.ColorUISize = new System.Drawing.Size(208, 230);
            this.cp_Highlight.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cp_Highlight.ColorUI.ShowUserSelectionColors = true;
            this.cp_Highlight.ColorUI.ColorGroups = Syncfusion.Windows.Forms.ColorUIGroups.UserColors;
            this.cp_Highlight.ColorUI.SelectedColor = (inMember.Color == null) ? Color.White : (Color)inMember.Color;
            this.cp_Highlight.ColorSelected += new EventHandler(Cp_Highlight_ColorSelected);
            
            this.Controls.Add(this.cp_Highlight);

            mConnMgr=inConnMgr;
			mMember=inMember;
			mCustomFields=inCustomFields;
			mPanel=inPanel;
		}

		private async Task Prepare() {
	
			// Employee members are titled by name. Other members use the first text field, in
			// field order, that holds a non-empty value, e.g. "Team - North". With neither, the
			// designer's title stays.
			if (mMember.EmployeeKey!=null) {
				this.Text=String.Format("{0} - {1} {2}",mPanel.GroupName,mMember.FirstName,mMember.LastName);
			} else if (mCustomFields.Count>0) {
				bool nameSet=false;
				foreach (Groups.Field field in mCustomFields) {
					if (nameSet)
						break;

					if (field.Type!=Groups.EFieldType.eText)
						continue;

					foreach (Groups.GroupMemCustomField cf in mMember.CustomFields) {
						if (cf.FieldDefKey==field.Key && cf.TextValue!=null && cf.TextValue.Length>0) {
							this.Text=String.Format("{0} - {1}",mPanel.GroupName,cf.TextValue);
							nameSet=true;
							break;
						}
					}
				}
			}

			c_Highlite.Checked=(mMember.Color!=null);

			if (c_Highlite.Checked) {
				mColor=mMember.Color;
				pb_Color.BackColor=(Color)mColor;
			} else
				pb_Color.BackColor=Color.White;

			Control last=null;

			var odd=true;
			// Each branch assigns a control, keeping one control per field in step with the index
			// that b_Save_Click uses.
			foreach (Groups.Field field in mCustomFields) {
				Control newControl=null;

				if (field.Type==Groups.EFieldType.eText)
					newControl=new TextFieldControl(field.Name,mMember.TextValue(field),true);
				else if (field.Type==Groups.EFieldType.eBoolean)
					newControl=new BoolFieldControl(field.Name,mMember.BoolValue(field));
				else if (field.Type==Groups.EFieldType.eDate)
					newControl=new DateTimeFieldControl(field.Name,mMember.DateTimeValue(field),
						mMember.HasDateTimeValue(field),false);
				else if (field.Type==Groups.EFieldType.eDateTime)
					newControl=new DateTimeFieldControl(field.Name,mMember.DateTimeValue(field),
						mMember.HasDateTimeValue(field),true);
				else if (field.Type==Groups.EFieldType.eEnum)
					newControl=new EnumFieldControl(mConnMgr,field,mMember.KeyValue(field));
				else if (field.Type==Groups.EFieldType.eChecklist) {
					newControl=await ChecklistFieldControl.CreateChecklistFieldControl(mConnMgr, mMember, field);
				}
				else if (field.Type==Groups.EFieldType.eDocument)
					newControl=new DocumentFieldControl(mConnMgr,field.Name,mMember.TextValue(field),mMember.KeyValue(field));
				else
					newControl=new TextFieldControl(field.Name,mMember.TextValue(field),false);

				if (newControl!=null) {
					PanelHelper.InsertNewControl(newControl,p_Items,false,true);

					// Alternate rows, starting with the first, get a tinted name label.
					if (odd) {
						Control nameControl=newControl.Controls["l_Name"];
						nameControl.BackColor=Color.FromArgb(181, 208, 217);
					}

					odd=!odd;

					last=newControl;
				}
			}

			// Grows the form by the bottom edge of the last control, capped at 750. For example, a
			// 200-high form whose last control sits at Y 300 and is 40 high becomes 540.
			if (last!=null) {
				Size s=Size;
				s.Height+=(last.Location.Y+last.Size.Height);

				if (s.Height>750)
					s.Height=750;

				Size=s;
			}
		}
		#endregion

		#region overrides
		protected override void Dispose(bool disposing) {
			if (disposing==true) {
				if (components!=null)
					components.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditGroupEntry));
			b_Save = new Button();
			b_Cancel = new Button();
			p_Items = new Panel();
			pb_Color = new PictureBox();
			colorDialog1 = new ColorDialog();
			c_Highlite = new CheckBox();
			((System.ComponentModel.ISupportInitialize)pb_Color).BeginInit();
			SuspendLayout();
			// 
			// b_Save
			// 
			resources.ApplyResources(b_Save, "b_Save");
			b_Save.Name = "b_Save";
			b_Save.Click += this.b_Save_Click;
			// 
			// b_Cancel
			// 
			resources.ApplyResources(b_Cancel, "b_Cancel");
			b_Cancel.DialogResult = DialogResult.Cancel;
			b_Cancel.Name = "b_Cancel";
			b_Cancel.Click += this.b_Cancel_Click;
			// 
			// p_Items
			// 
			resources.ApplyResources(p_Items, "p_Items");
			p_Items.Name = "p_Items";
			// 
			// pb_Color
			// 
			resources.ApplyResources(pb_Color, "pb_Color");
			pb_Color.BackColor = Color.FromArgb(255, 255, 192);
			pb_Color.BorderStyle = BorderStyle.Fixed3D;
			pb_Color.Name = "pb_Color";
			pb_Color.TabStop = false;
			pb_Color.DoubleClick += this.pb_Color_DoubleClick;
			// 
			// c_Highlite
			// 
			resources.ApplyResources(c_Highlite, "c_Highlite");
			c_Highlite.Name = "c_Highlite";
			c_Highlite.UseVisualStyleBackColor = true;
			c_Highlite.CheckedChanged += this.c_Highlite_CheckedChanged;
			// 
			// EditGroupEntry
			// 
			AcceptButton = b_Save;
			resources.ApplyResources(this, "$this");
			CancelButton = b_Cancel;
			Controls.Add(this.c_Highlite);
			Controls.Add(this.pb_Color);
			Controls.Add(this.p_Items);
			Controls.Add(this.b_Cancel);
			Controls.Add(this.b_Save);
			Name = "EditGroupEntry";
			FormClosed += this.EditGroupEntry_FormClosed;
			((System.ComponentModel.ISupportInitialize)pb_Color).EndInit();
			ResumeLayout(false);
			PerformLayout();

		}
		#endregion

		#region event handlers

		private void Cp_Highlight_ColorSelected(object sender, EventArgs e)
        {
			// Picking White counts as clearing the highlight, and the check box and preview
			// follow.
			mColor = cp_Highlight.SelectedColor;
			if (mColor == Color.White)
				mColor = null;
			c_Highlite.Checked = (mColor != null);
			pb_Color.BackColor = (mColor != null) ? (Color)mColor : Color.White;
		}

		private void b_Save_Click(object sender,EventArgs e) {
			// An unchecked box stores no color, whatever mColor holds.
			mMember.SetColor(!c_Highlite.Checked ? null : mColor);

			for (int i=0;i<mCustomFields.Count;i++) {
				Groups.Field field=mCustomFields[i];
				// Control i is taken to belong to field i, relying on p_Items holding the controls
				// in field order.
				Control control=p_Items.Controls[i];

				// Checklist fields and types without a branch here are not written back by this
				// loop.
				if (field.Type==Groups.EFieldType.eText)
					mMember.SetValue(field,(control as TextFieldControl).Value);
				else if (field.Type==Groups.EFieldType.eBoolean)
					mMember.SetValue(field,(control as BoolFieldControl).Value);
				else if (field.Type==Groups.EFieldType.eEnum)
					mMember.SetValue(field,(control as EnumFieldControl).Value);
				else if (field.Type==Groups.EFieldType.eDate || field.Type==Groups.EFieldType.eDateTime) {
					// A cleared date removes the stored value instead of saving an empty one.
					if ((control as DateTimeFieldControl).HasValue)
						mMember.SetValue(field,(control as DateTimeFieldControl).Value);
					else
						mMember.RemoveValue(field);
				} else if (field.Type==Groups.EFieldType.eDocument) {
					// Document fields store both the text and the key value through two SetValue
					// calls.
					mMember.SetValue(field,(control as DocumentFieldControl).TextValue);
					mMember.SetValue(field,(control as DocumentFieldControl).Value);
				}
			}

			if (mPanel!=null)
				mPanel.GroupMemEditComplete(true,mMember);

			DialogResult=DialogResult.OK;
			Close();
		}

		private void pb_Color_DoubleClick(object sender,EventArgs e) {
			if (mColor!=null)
				colorDialog1.Color=(Color)mColor;

			if (colorDialog1.ShowDialog(this)==DialogResult.Cancel)
				return;

			// The color is set before the box is checked, so c_Highlite_CheckedChanged keeps it
			// rather than taking the preview color.
			mColor=colorDialog1.Color;

			if (!c_Highlite.Checked)
				c_Highlite.Checked=true;

			pb_Color.BackColor=(Color)mColor;
		}

		/// <summary>
		/// Checking the box with no color chosen adopts the preview's current back color.
		/// </summary>
		private void c_Highlite_CheckedChanged(object sender,EventArgs e) {
			if (c_Highlite.Checked)
				if (mColor==null)
					mColor=pb_Color.BackColor;
		}

		private void b_Cancel_Click(object sender,EventArgs e) {
			if (mPanel!=null)
				mPanel.GroupMemEditComplete(false,mMember);

			DialogResult=DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Runs on every close, so it also follows the reports from b_Save_Click and
		/// b_Cancel_Click. Closing by any other means reports false.
		/// </summary>
		private void EditGroupEntry_FormClosed(object sender, FormClosedEventArgs e) {
			if (mPanel!=null)
				mPanel.GroupMemEditComplete(false,mMember);
		}
		#endregion

	}
}
