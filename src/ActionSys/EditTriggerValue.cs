/*
 * Editor row for a single trigger option. LoadData shows only the control that suits the option's
 * value type: a text box, a yes/no radio pair, date and optional time pickers, or an enum
 * drop-down. It fills that control from the option's current value. SaveChanges reads the control
 * back and compares it with the stored value. Only when they differ does it store the new value
 * and set the option's Changed flag.
 */
using HQ.CriteriaSys;

namespace HQ.ActionSys;

public class EditTriggerValue : System.Windows.Forms.UserControl
{
    private readonly TriggerConditions.CTriggerOptions mOption;
    private System.ComponentModel.IContainer components = default;
    private System.Windows.Forms.Label l_Name;
    private System.Windows.Forms.TextBox t_Value;
    private System.Windows.Forms.ComboBox cb_Value;
    private System.Windows.Forms.RadioButton rb_Value_Yes;
    private System.Windows.Forms.RadioButton rb_Value_No;
    private System.Windows.Forms.DateTimePicker dt_Value;
    private System.Windows.Forms.DateTimePicker dt_Value_Time;
    private System.Windows.Forms.Button b_Editor;

    public EditTriggerValue(TriggerConditions.CTriggerOptions inOption)
    {
        InitializeComponent();

        mOption = inOption;

        LoadData();
    }

    /// <summary>
    /// Writes the control state into mOption.Value only when it differs from the stored value.
    /// Changed is only ever set to true here, never reset, so an untouched row leaves it as it was.
    /// </summary>
    public void SaveChanges()
    {
        bool changed = false;

        switch (mOption.ValueType)
        {
            case TestValue.EValueTypes.eString:
                // With no stored value, a change counts only when text was entered. An emptied box
                // stores null rather than an empty string.
                if (mOption.Value == null && t_Value.Text.Length > 0)
                    changed = true;
                else if (mOption.Value != null)
                    changed = t_Value.Text.CompareTo(mOption.Value as string) != 0;

                if (changed)
                    mOption.Value = t_Value.Text.Length == 0 ? null : t_Value.Text;
                break;
            case TestValue.EValueTypes.eBool:
                // With no stored value, a change counts once either radio button is selected. The
                // stored value is whether Yes is checked.
                if (mOption.Value == null && (rb_Value_Yes.Checked || rb_Value_No.Checked))
                    changed = true;
                else if (mOption.Value != null)
                    changed = (bool)mOption.Value != rb_Value_Yes.Checked;

                if (changed)
                    mOption.Value = rb_Value_Yes.Checked;
                break;
            case TestValue.EValueTypes.eDateTime:
                // Joins the date part of dt_Value with the time of day from dt_Value_Time. For
                // example, a day at 00:00 plus 14:30 from the time picker gives that day at 14:30.
                DateTime dateTimeValue = dt_Value.Value.Date;
                dateTimeValue = dateTimeValue.Add(dt_Value_Time.Value.TimeOfDay);
                if (mOption.Value == null && dt_Value.Checked)
                    changed = true;
                else if (mOption.Value != null)
                    changed = (DateTime)mOption.Value != dateTimeValue;

                // An unchecked date box clears the stored value to null.
                if (changed)
                    mOption.Value = dt_Value.Checked ? dateTimeValue : null;
                break;
            case TestValue.EValueTypes.eDate:
                if (mOption.Value == null && dt_Value.Checked)
                    changed = true;
                else if (mOption.Value != null)
                    changed = (DateTime)mOption.Value != dt_Value.Value;

                if (changed)
                    mOption.Value = dt_Value.Checked ? dt_Value.Value : null;
                break;
            case TestValue.EValueTypes.eNumeric:
                if (mOption.Value == null && t_Value.Text.Length > 0)
                    changed = true;
                else if (mOption.Value != null)
                    changed = t_Value.Text.CompareTo(mOption.Value as string) != 0;

                // Numeric values are stored as decimal, which matches the decimal cast in
                // LoadData.
                if (changed)
                    mOption.Value = t_Value.Text.Length == 0 ? null : decimal.Parse(t_Value.Text);
                break;
            case TestValue.EValueTypes.eEnum:

                if (mOption.Value == null && cb_Value.SelectedItem != null)
                    changed = true;
                else if (mOption.Value != null)
                    changed = ((PKListItem)cb_Value.SelectedItem).Key.Index != (int)mOption.Value;

                if (changed)
                    mOption.Value = (int)((PKListItem)cb_Value.SelectedItem).Key.Index;

                break;
        }

        if (changed)
            mOption.Changed = true;
    }

    private void LoadData()
    {
        l_Name.Text = mOption.Name;

        // Every value control starts hidden, as set up in InitializeComponent. Each case makes
        // only its own controls visible.
        switch (mOption.ValueType)
        {
            case TestValue.EValueTypes.eString:
                if (mOption.Value != null)
                    t_Value.Text = mOption.Value as string;
                    
                t_Value.Visible = true;
                b_Editor.Visible = true; // show the editor
                break;
            case TestValue.EValueTypes.eBool:
                if (mOption.Value != null)
                    rb_Value_Yes.Checked = (bool)mOption.Value;

                rb_Value_No.Visible = rb_Value_Yes.Visible = true;
                break;
            case TestValue.EValueTypes.eDateTime:
            case TestValue.EValueTypes.eDate:
                // eDateTime falls through into the shared date handling. It also fills and shows
                // the time picker from the same stored DateTime.
                if (mOption.ValueType == TestValue.EValueTypes.eDateTime)
                {
                    if (mOption.Value != null)
                        dt_Value_Time.Value = (DateTime)mOption.Value;

                    dt_Value_Time.Visible = true;
                }

                if (mOption.Value != null)
                {
                    dt_Value.Value = (DateTime)mOption.Value;
                    // The picker's check box marks the date as set. If it is left unchecked,
                    // SaveChanges treats the date as not set.
                    dt_Value.Checked = true;
                }

                dt_Value.Visible = true;
                break;
            case TestValue.EValueTypes.eNumeric:
                if (mOption.Value != null)
                    t_Value.Text = ((decimal)mOption.Value).ToString();

                new DigitFilter(t_Value);
                t_Value.Width = 75;
                t_Value.Visible = true;
                break;
            case TestValue.EValueTypes.eEnum:
                cb_Value.Items.Clear();
                cb_Value.Visible = true;
                if (mOption.Enums != null)
                {
                    // Without a stored value 0 is used, so an enum entry whose ID is 0 is
                    // preselected, if one exists.
                    int val = mOption.Value == null ? 0 : (int)mOption.Value;

                    foreach (TriggerConditions.CTriggerOptions.CEnum e in mOption.Enums)
                    {
                        // Each enum ID is wrapped in a PrimaryKey with an unknown owner, so its
                        // Index can be matched against the stored int here and in SaveChanges.
                        PKListItem pkLI = new(new PrimaryKey(e.ID, PrimaryKey.EOwner.eUnknown), e.Name);
                        cb_Value.Items.Add(pkLI);

                        if (val == pkLI.Key.Index)
                            cb_Value.SelectedItem = pkLI;
                    }
                }
                break;
        }
    }

    private void l_Name_DoubleClick(object sender, System.EventArgs e) { }

    /// <summary>
    /// Click handler for b_Editor. It acts only for string options, and when the editor dialog is
    /// not cancelled its plain text replaces the box contents.
    /// </summary>
    private void button1_Click(object sender, System.EventArgs e) 
    {
        if(mOption.ValueType != TestValue.EValueTypes.eString) 
            return;

        RTFEditor editor = new RTFEditor(t_Value.Text, false);
        if(editor.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel) 
            return;

        t_Value.Text = editor.PlainText;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Every value control is created hidden. The text box, drop-down and date picker share the
    /// location (163, 5), so the visibility choice in LoadData decides which one fills the row.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new(typeof(EditTriggerValue));
        l_Name = new System.Windows.Forms.Label();
        t_Value = new System.Windows.Forms.TextBox();
        cb_Value = new System.Windows.Forms.ComboBox();
        rb_Value_Yes = new System.Windows.Forms.RadioButton();
        rb_Value_No = new System.Windows.Forms.RadioButton();
        dt_Value = new System.Windows.Forms.DateTimePicker();
        dt_Value_Time = new System.Windows.Forms.DateTimePicker();
        b_Editor = new System.Windows.Forms.Button();
        SuspendLayout();
        // 
        // l_Name
        // 
        l_Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
        l_Name.Location = new System.Drawing.Point(3, 3);
        l_Name.Name = "l_Name";
        l_Name.Size = new System.Drawing.Size(127, 23);
        l_Name.TabIndex = 0;
        l_Name.Text = "label1";
        l_Name.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        l_Name.DoubleClick += l_Name_DoubleClick;
        // 
        // t_Value
        // 
        t_Value.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        t_Value.Location = new System.Drawing.Point(163, 5);
        t_Value.Multiline = true;
        t_Value.Name = "t_Value";
        t_Value.Size = new System.Drawing.Size(347, 20);
        t_Value.TabIndex = 1;
        t_Value.Visible = false;
        // 
        // cb_Value
        // 
        cb_Value.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        cb_Value.FormattingEnabled = true;
        cb_Value.Location = new System.Drawing.Point(163, 5);
        cb_Value.Name = "cb_Value";
        cb_Value.Size = new System.Drawing.Size(347, 21);
        cb_Value.TabIndex = 2;
        cb_Value.Visible = false;
        // 
        // rb_Value_Yes
        // 
        rb_Value_Yes.AutoSize = true;
        rb_Value_Yes.Location = new System.Drawing.Point(163, 8);
        rb_Value_Yes.Name = "rb_Value_Yes";
        rb_Value_Yes.Size = new System.Drawing.Size(43, 17);
        rb_Value_Yes.TabIndex = 3;
        rb_Value_Yes.TabStop = true;
        rb_Value_Yes.Text = "Yes";
        rb_Value_Yes.UseVisualStyleBackColor = true;
        rb_Value_Yes.Visible = false;
        // 
        // rb_Value_No
        // 
        rb_Value_No.AutoSize = true;
        rb_Value_No.Location = new System.Drawing.Point(235, 6);
        rb_Value_No.Name = "rb_Value_No";
        rb_Value_No.Size = new System.Drawing.Size(39, 17);
        rb_Value_No.TabIndex = 4;
        rb_Value_No.TabStop = true;
        rb_Value_No.Text = "No";
        rb_Value_No.UseVisualStyleBackColor = true;
        rb_Value_No.Visible = false;
        // 
        // dt_Value
        // 
        dt_Value.Checked = false;
        dt_Value.Format = System.Windows.Forms.DateTimePickerFormat.Short;
        dt_Value.Location = new System.Drawing.Point(163, 5);
        dt_Value.Name = "dt_Value";
        dt_Value.ShowCheckBox = true;
        dt_Value.Size = new System.Drawing.Size(111, 20);
        dt_Value.TabIndex = 5;
        dt_Value.Visible = false;
        // 
        // dt_Value_Time
        // 
        dt_Value_Time.CustomFormat = "HH:mm";
        dt_Value_Time.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        dt_Value_Time.Location = new System.Drawing.Point(280, 5);
        dt_Value_Time.Name = "dt_Value_Time";
        dt_Value_Time.Size = new System.Drawing.Size(80, 20);
        dt_Value_Time.TabIndex = 6;
        dt_Value_Time.Visible = false;
        // 
        // b_Editor
        // 
        b_Editor.BackgroundImage = (System.Drawing.Image)resources.GetObject("b_Editor.BackgroundImage");
        b_Editor.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
        b_Editor.Location = new System.Drawing.Point(136, 5);
        b_Editor.Name = "b_Editor";
        b_Editor.Size = new System.Drawing.Size(23, 23);
        b_Editor.TabIndex = 7;
        b_Editor.UseVisualStyleBackColor = true;
        b_Editor.Visible = false;
        b_Editor.Click += button1_Click;
        // 
        // EditTriggerValue
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(b_Editor);
        Controls.Add(dt_Value_Time);
        Controls.Add(dt_Value);
        Controls.Add(rb_Value_No);
        Controls.Add(rb_Value_Yes);
        Controls.Add(cb_Value);
        Controls.Add(t_Value);
        Controls.Add(l_Name);
        Name = "EditTriggerValue";
        Size = new System.Drawing.Size(513, 28);
        ResumeLayout(false);
        PerformLayout();
	}
}
