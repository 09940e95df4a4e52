using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace HQ.ExaminerLocation;

partial class EditLocationEntry
{
	private IContainer			components;
	private Button				b_Cancel;
	private Button				b_Save;
	private MonthCalendar		dt_StartDate;
	private MonthCalendar		dt_EndDate;
	private DateTimePicker		dt_StartTime;
	private DateTimePicker		dt_EndTime;
	private GroupBox			gb_Time;
	private Label				label4;
	private Label				label3;
	private Label				label1;
	private Label				label2;
	private Label				label5;
	private TextBox				t_Comments;
	private Label				l_Location;
	private SplitButton			b_Location;
	private CheckBox			c_EndDate;
	private Button				b_Availability;
	private Button				b_Delete;
	private ImageList			il_LocType;
	private ComboBox			cb_Home;
	private SplitButton			b_Alias;
	private Label				l_Alias;
	private CheckBox			c_Alias;
	private CheckBox			c_NoLunch;
	private PictureBox			pb_Reservation;

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
			components.Dispose();

		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new Container();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(EditLocationEntry));
		SplitButtonRenderer locationRenderer = new SplitButtonRenderer();
		SplitButtonRenderer aliasRenderer = new SplitButtonRenderer();
		b_Location = new SplitButton();
		b_Alias = new SplitButton();
		b_Cancel = new Button();
		b_Save = new Button();
		dt_StartDate = new MonthCalendar();
		dt_EndDate = new MonthCalendar();
		dt_StartTime = new DateTimePicker();
		dt_EndTime = new DateTimePicker();
		gb_Time = new GroupBox();
		label4 = new Label();
		label3 = new Label();
		label1 = new Label();
		label2 = new Label();
		label5 = new Label();
		t_Comments = new TextBox();
		l_Location = new Label();
		c_EndDate = new CheckBox();
		b_Availability = new Button();
		b_Delete = new Button();
		il_LocType = new ImageList(components);
		cb_Home = new ComboBox();
		l_Alias = new Label();
		c_Alias = new CheckBox();
		c_NoLunch = new CheckBox();
		pb_Reservation = new PictureBox();
		gb_Time.SuspendLayout();
		((ISupportInitialize) pb_Reservation).BeginInit();
		SuspendLayout();

		// b_Location
		b_Location.BeforeTouchSize = new Size(265, 27);
		b_Location.DropDownPosition = Position.Bottom;
		b_Location.ForeColor = Color.Black;
		resources.ApplyResources(b_Location, "b_Location");
		b_Location.Name = "b_Location";
		b_Location.Renderer = locationRenderer;
		b_Location.ShowDropDownOnButtonClick = false;
		b_Location.DropDowItemClicked += B_Location_DropDowItemClicked;
		b_Location.Click += b_SelectLocation_Click;

		// b_Alias
		b_Alias.BeforeTouchSize = new Size(242, 27);
		b_Alias.DropDownPosition = Position.Bottom;
		resources.ApplyResources(b_Alias, "b_Alias");
		b_Alias.ForeColor = Color.Black;
		b_Alias.Name = "b_Alias";
		b_Alias.Renderer = aliasRenderer;
		b_Alias.ShowDropDownOnButtonClick = false;
		b_Alias.DropDowItemClicked += b_Alias_DropDowItemClicked;
		b_Alias.Click += b_Alias_Click;

		// b_Cancel
		resources.ApplyResources(b_Cancel, "b_Cancel");
		b_Cancel.DialogResult = DialogResult.Cancel;
		b_Cancel.Name = "b_Cancel";
		b_Cancel.UseVisualStyleBackColor = true;

		// b_Save
		resources.ApplyResources(b_Save, "b_Save");
		b_Save.Name = "b_Save";
		b_Save.UseVisualStyleBackColor = true;
		b_Save.Click += B_Save_Click;

		// dt_StartDate
		resources.ApplyResources(dt_StartDate, "dt_StartDate");
		dt_StartDate.Name = "dt_StartDate";
		dt_StartDate.DateChanged += Dt_StartDate_DateChanged;

		// dt_EndDate
		resources.ApplyResources(dt_EndDate, "dt_EndDate");
		dt_EndDate.Name = "dt_EndDate";

		// dt_StartTime
		resources.ApplyResources(dt_StartTime, "dt_StartTime");
		dt_StartTime.Format = DateTimePickerFormat.Custom;
		dt_StartTime.Name = "dt_StartTime";

		// dt_EndTime
		resources.ApplyResources(dt_EndTime, "dt_EndTime");
		dt_EndTime.Format = DateTimePickerFormat.Custom;
		dt_EndTime.Name = "dt_EndTime";

		// gb_Time
		gb_Time.Controls.Add(label4);
		gb_Time.Controls.Add(label3);
		gb_Time.Controls.Add(dt_EndTime);
		gb_Time.Controls.Add(dt_StartTime);
		resources.ApplyResources(gb_Time, "gb_Time");
		gb_Time.Name = "gb_Time";
		gb_Time.TabStop = false;

		// label4
		resources.ApplyResources(label4, "label4");
		label4.Name = "label4";

		// label3
		resources.ApplyResources(label3, "label3");
		label3.Name = "label3";

		// label1
		resources.ApplyResources(label1, "label1");
		label1.Name = "label1";

		// label2
		resources.ApplyResources(label2, "label2");
		label2.Name = "label2";

		// label5
		resources.ApplyResources(label5, "label5");
		label5.Name = "label5";

		// t_Comments
		resources.ApplyResources(t_Comments, "t_Comments");
		t_Comments.Name = "t_Comments";

		// l_Location
		resources.ApplyResources(l_Location, "l_Location");
		l_Location.Name = "l_Location";

		// c_EndDate
		resources.ApplyResources(c_EndDate, "c_EndDate");
		c_EndDate.Checked = true;
		c_EndDate.CheckState = CheckState.Checked;
		c_EndDate.Name = "c_EndDate";
		c_EndDate.UseVisualStyleBackColor = true;
		c_EndDate.CheckedChanged += C_EndDate_CheckedChanged;

		// b_Availability
		resources.ApplyResources(b_Availability, "b_Availability");
		b_Availability.Name = "b_Availability";
		b_Availability.UseVisualStyleBackColor = true;
		b_Availability.Click += B_Availability_Click;

		// b_Delete
		resources.ApplyResources(b_Delete, "b_Delete");
		b_Delete.Name = "b_Delete";
		b_Delete.UseVisualStyleBackColor = true;
		b_Delete.Click += B_Delete_Click;

		// il_LocType
		il_LocType.ColorDepth = ColorDepth.Depth8Bit;
		il_LocType.ImageStream = (ImageListStreamer) resources.GetObject("il_LocType.ImageStream");
		il_LocType.TransparentColor = Color.Transparent;
		il_LocType.Images.SetKeyName(0, "seal.png");
		il_LocType.Images.SetKeyName(1, "home.png");
		il_LocType.Images.SetKeyName(2, "users.png");
		il_LocType.Images.SetKeyName(3, "hotlist.png");

		// cb_Home
		resources.ApplyResources(cb_Home, "cb_Home");
		cb_Home.DropDownStyle = ComboBoxStyle.DropDownList;
		cb_Home.FormattingEnabled = true;
		cb_Home.Items.AddRange(new object[] { resources.GetString("cb_Home.Items"), resources.GetString("cb_Home.Items1") });
		cb_Home.Name = "cb_Home";
		cb_Home.SelectedIndexChanged += cb_Home_SelectedIndexChanged;

		// l_Alias
		resources.ApplyResources(l_Alias, "l_Alias");
		l_Alias.Name = "l_Alias";

		// c_Alias
		resources.ApplyResources(c_Alias, "c_Alias");
		c_Alias.Name = "c_Alias";
		c_Alias.UseVisualStyleBackColor = true;
		c_Alias.CheckedChanged += c_Alias_CheckedChanged;

		// c_NoLunch
		resources.ApplyResources(c_NoLunch, "c_NoLunch");
		c_NoLunch.Name = "c_NoLunch";
		c_NoLunch.UseVisualStyleBackColor = true;

		// pb_Reservation
		resources.ApplyResources(pb_Reservation, "pb_Reservation");
		pb_Reservation.Name = "pb_Reservation";
		pb_Reservation.TabStop = false;

		// EditLocationEntry
		AcceptButton = b_Save;
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Font;
		CancelButton = b_Cancel;
		ControlBox = false;
		Controls.Add(pb_Reservation);
		Controls.Add(c_NoLunch);
		Controls.Add(c_Alias);
		Controls.Add(l_Alias);
		Controls.Add(b_Alias);
		Controls.Add(cb_Home);
		Controls.Add(b_Delete);
		Controls.Add(c_EndDate);
		Controls.Add(b_Location);
		Controls.Add(l_Location);
		Controls.Add(t_Comments);
		Controls.Add(b_Availability);
		Controls.Add(label5);
		Controls.Add(gb_Time);
		Controls.Add(dt_EndDate);
		Controls.Add(dt_StartDate);
		Controls.Add(b_Cancel);
		Controls.Add(b_Save);
		Controls.Add(label1);
		Controls.Add(label2);
		Name = "EditLocationEntry";
		gb_Time.ResumeLayout(false);
		gb_Time.PerformLayout();
		((ISupportInitialize) pb_Reservation).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}
}
