namespace HQ;

partial class CreateFromCSV
{
    private System.ComponentModel.IContainer components;
    private Button b_SelFile;
    private Label l_Filename;
    private Label label1;
    private TextBox t_Name;
    private TextBox t_Cats;
    private Label label2;
    private Label label3;
    private Button b_Create;
    private Button b_Cancel;
    private Panel p_Columns;
    private CheckBox c_HeaderRow;
    private Button b_Options;
    private Button b_OtherFields;
    private Button b_Preview;
    private TextBox t_Comments;
    private Label label4;
    private OpenFileDialog ofd_Browser;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateFromCSV));
        b_SelFile = new Button();
        l_Filename = new Label();
        label1 = new Label();
        t_Name = new TextBox();
        t_Cats = new TextBox();
        label2 = new Label();
        label3 = new Label();
        b_Create = new Button();
        b_Cancel = new Button();
        p_Columns = new Panel();
        c_HeaderRow = new CheckBox();
        b_Options = new Button();
        b_OtherFields = new Button();
        b_Preview = new Button();
        t_Comments = new TextBox();
        label4 = new Label();
        ofd_Browser = new OpenFileDialog();
        SuspendLayout();
        // 
        // b_SelFile
        // 
        resources.ApplyResources(b_SelFile, "b_SelFile");
        b_SelFile.Name = "b_SelFile";
        b_SelFile.UseVisualStyleBackColor = true;
        b_SelFile.Click += b_SelFile_Click;
        // 
        // l_Filename
        // 
        resources.ApplyResources(l_Filename, "l_Filename");
        l_Filename.Name = "l_Filename";
        l_Filename.UseMnemonic = false;
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // t_Name
        // 
        resources.ApplyResources(t_Name, "t_Name");
        t_Name.Name = "t_Name";
        // 
        // t_Cats
        // 
        resources.ApplyResources(t_Cats, "t_Cats");
        t_Cats.Name = "t_Cats";
        // 
        // label2
        // 
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // label3
        // 
        resources.ApplyResources(label3, "label3");
        label3.Name = "label3";
        // 
        // b_Create
        // 
        resources.ApplyResources(b_Create, "b_Create");
        b_Create.Name = "b_Create";
        b_Create.UseVisualStyleBackColor = true;
        b_Create.Click += b_Create_Click;
        // 
        // b_Cancel
        // 
        resources.ApplyResources(b_Cancel, "b_Cancel");
        b_Cancel.DialogResult = DialogResult.Cancel;
        b_Cancel.Name = "b_Cancel";
        b_Cancel.UseVisualStyleBackColor = true;
        b_Cancel.Click += b_Cancel_Click;
        // 
        // p_Columns
        // 
        resources.ApplyResources(p_Columns, "p_Columns");
        p_Columns.BorderStyle = BorderStyle.Fixed3D;
        p_Columns.Name = "p_Columns";
        // 
        // c_HeaderRow
        // 
        resources.ApplyResources(c_HeaderRow, "c_HeaderRow");
        c_HeaderRow.Checked = true;
        c_HeaderRow.CheckState = CheckState.Checked;
        c_HeaderRow.Name = "c_HeaderRow";
        c_HeaderRow.UseVisualStyleBackColor = true;
        c_HeaderRow.CheckedChanged += c_HeaderRow_CheckedChanged;
        // 
        // b_Options
        // 
        resources.ApplyResources(b_Options, "b_Options");
        b_Options.Name = "b_Options";
        b_Options.UseVisualStyleBackColor = true;
        b_Options.Click += b_Options_Click;
        // 
        // b_OtherFields
        // 
        resources.ApplyResources(b_OtherFields, "b_OtherFields");
        b_OtherFields.Name = "b_OtherFields";
        b_OtherFields.UseVisualStyleBackColor = true;
        b_OtherFields.Click += b_OtherFields_Click;
        // 
        // b_Preview
        // 
        resources.ApplyResources(b_Preview, "b_Preview");
        b_Preview.Name = "b_Preview";
        b_Preview.UseVisualStyleBackColor = true;
        b_Preview.Click += b_Preview_Click;
        // 
        // t_Comments
        // 
        resources.ApplyResources(t_Comments, "t_Comments");
        t_Comments.Name = "t_Comments";
        // 
        // label4
        // 
        resources.ApplyResources(label4, "label4");
        label4.Name = "label4";
        // 
        // ofd_Browser
        // 
        ofd_Browser.DefaultExt = "csv";
        resources.ApplyResources(ofd_Browser, "ofd_Browser");
        // 
        // CreateFromCSV
        // 
        AcceptButton = b_Create;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = b_Cancel;
        ControlBox = false;
        Controls.Add(t_Comments);
        Controls.Add(label4);
        Controls.Add(b_Preview);
        Controls.Add(b_OtherFields);
        Controls.Add(b_Options);
        Controls.Add(c_HeaderRow);
        Controls.Add(p_Columns);
        Controls.Add(b_Cancel);
        Controls.Add(b_Create);
        Controls.Add(label3);
        Controls.Add(t_Cats);
        Controls.Add(label2);
        Controls.Add(t_Name);
        Controls.Add(label1);
        Controls.Add(l_Filename);
        Controls.Add(b_SelFile);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Name = "CreateFromCSV";
        ShowInTaskbar = false;
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
