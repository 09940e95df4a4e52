/*
 * Shows one checklist custom field of a group member: a bold label with the field's name, and
 * beside it a checklist editor for that member's value of the field. Callers must use the async
 * factory, which builds the control with its label set and then awaits Prepare to add and load the
 * editor. If the member has no value for the field, only the label remains.
 */
using System.ComponentModel;

namespace HQ;

public class ChecklistFieldControl : UserControl
{
    private IContainer components;
    private Label l_Name;

    /// <summary>
    /// The constructor is private, so this factory is the only way to get an instance, and the
    /// returned control is already loaded.
    /// </summary>
    public static async Task<ChecklistFieldControl> CreateChecklistFieldControl(ConnMgr inConnMgr, Groups.GroupMem inMember, Groups.Field inField)
    {
        ChecklistFieldControl lChecklistFieldControl = new ChecklistFieldControl(inField);
        await lChecklistFieldControl.Prepare(inConnMgr, inMember, inField);
        return lChecklistFieldControl;
    }

    private ChecklistFieldControl(Groups.Field inField)
    {
        InitializeComponent();
        l_Name.Text = inField.Name;
    }

    private async Task Prepare(ConnMgr inConnMgr, Groups.GroupMem inMember, Groups.Field inField)
    {
        Groups.GroupMemCustomField lField = inMember.GetCustomField(inField);

        if (lField == null)
            return;

        ChecklistUserControl lControl = new ChecklistUserControl(inConnMgr, PrimaryKey.EOwner.eGroupMemField, lField.Key);
        // The editor starts at the label's right edge, which is 3 + 180 = 183 with the designer
        // sizes. It takes the remaining width and the full height, and is anchored on all sides so
        // it resizes with this control.
        lControl.Location = new System.Drawing.Point(l_Name.Location.X + l_Name.Width);
        lControl.Size = new System.Drawing.Size(Width - lControl .Location.X, Height);
        lControl.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
        Controls.Add(lControl);
        await lControl.Prepare(ParentForm, null);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        l_Name = new Label();
        SuspendLayout();
        // 
        // l_Name
        // 
        l_Name.AutoEllipsis = true;
        l_Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        l_Name.Location = new System.Drawing.Point(3, 9);
        l_Name.Name = "l_Name";
        l_Name.Size = new System.Drawing.Size(180, 23);
        l_Name.TabIndex = 1;
        l_Name.Text = "label1";
        l_Name.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        l_Name.UseMnemonic = false;
        // 
        // ChecklistFieldControl
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(l_Name);
        Name = "ChecklistFieldControl";
        Size = new System.Drawing.Size(581, 177);
        ResumeLayout(false);
    }

    #endregion
}
