
/*
 * Modal dialog that shows one EditTriggerValue row per trigger option in a panel. Save writes each
 * row's edits back into the option objects it was given, then closes with OK. Cancel closes
 * without writing anything back.
 */
namespace HQ.ActionSys;
public class EditTriggerOptions : System.Windows.Forms.Form
{
    private System.Collections.Generic.List<TriggerConditions.CTriggerOptions> mOptions = default;
    private System.ComponentModel.IContainer components = default;
    private System.Windows.Forms.Panel p_Options = default;
    private System.Windows.Forms.Button b_Save = default;
    private System.Windows.Forms.Button b_Cancel = default;

    public EditTriggerOptions(System.Collections.Generic.List<TriggerConditions.CTriggerOptions> inOptions)
    {
        InitializeComponent();

        // The list is held by reference, so the rows built from it edit the same option objects
        // that the caller holds.
        mOptions = inOptions;

        SetupUI();
    }

    private void SetupUI()
    {
        p_Options.Controls.Clear();

        foreach (TriggerConditions.CTriggerOptions opt in mOptions)
            PanelHelper.InsertNewControl(new EditTriggerValue(opt), p_Options, false, true);
    }

    private void b_Save_Click(object sender, System.EventArgs e)
    {
        // Edits are copied into the options before DialogResult is set, so a caller that sees OK
        // already has the updated values.
        LoadChanges();

        DialogResult = System.Windows.Forms.DialogResult.OK;
        Close();
    }

    private void LoadChanges()
    {
        // Every panel control is cast to EditTriggerValue, so only such rows may be placed in
        // p_Options.
        foreach (EditTriggerValue tv in p_Options.Controls)
            tv.SaveChanges();
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);

    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new(typeof(EditTriggerOptions));
        p_Options = new();
        b_Save = new();
        b_Cancel = new();
        SuspendLayout();
        // 
        // p_Options
        // 
        resources.ApplyResources(p_Options, "p_Options");
        p_Options.Name = "p_Options";
        // 
        // b_Save
        // 
        resources.ApplyResources(b_Save, "b_Save");
        b_Save.Name = "b_Save";
        b_Save.UseVisualStyleBackColor = true;
        b_Save.Click += b_Save_Click;
        // 
        // b_Cancel
        // 
        resources.ApplyResources(b_Cancel, "b_Cancel");
        b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        b_Cancel.Name = "b_Cancel";
        b_Cancel.UseVisualStyleBackColor = true;
        // 
        // EditTriggerOptions
        // 
        AcceptButton = b_Save;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = b_Cancel;
        ControlBox = false;
        Controls.Add(b_Cancel);
        Controls.Add(b_Save);
        Controls.Add(p_Options);
        Name = "EditTriggerOptions";
        ResumeLayout(false);
	}
}
