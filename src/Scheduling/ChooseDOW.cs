/*
 * A modal dialog for picking days of the week as a combined Shift.EDOW flag value. The constructor
 * first enables only the allowed days, then checks boxes from the current value. GetDOW turns the
 * checked boxes back into flags, which the caller reads after the dialog returns DialogResult.OK
 * from Save.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ.Scheduling;

public class ChooseDOW : Form
{
	private IContainer components;

	private GroupBox groupBox1;

	private Button b_Weekends;

	private Button b_Weekdays;

	private Button b_AllDays;

	private CheckBox c_Saturday;

	private CheckBox c_Sunday;

	private CheckBox c_Friday;

	private CheckBox c_Thursday;

	private CheckBox c_Wednesday;

	private CheckBox c_Tuesday;

	private CheckBox c_Monday;

	private Button b_Cancel;

	private Button b_Save;

	public ChooseDOW(Shift.EDOW inCurDOW, Shift.EDOW inAllowedDOW)
	{
		InitializeComponent();
		// SetupDOWUI must run before SetDOW, because SetDOW only writes enabled boxes; in the
		// other order, disallowed days could end up checked and then disabled.
		SetupDOWUI(inAllowedDOW);
		SetDOW(inCurDOW);
	}

	private void SetupDOWUI(Shift.EDOW inAllowedDOW)
	{
		c_Sunday.Enabled = (inAllowedDOW & Shift.EDOW.eSunday) != 0;
		c_Monday.Enabled = (inAllowedDOW & Shift.EDOW.eMonday) != 0;
		c_Tuesday.Enabled = (inAllowedDOW & Shift.EDOW.eTuesday) != 0;
		c_Wednesday.Enabled = (inAllowedDOW & Shift.EDOW.eWednesday) != 0;
		c_Thursday.Enabled = (inAllowedDOW & Shift.EDOW.eThursday) != 0;
		c_Friday.Enabled = (inAllowedDOW & Shift.EDOW.eFriday) != 0;
		c_Saturday.Enabled = (inAllowedDOW & Shift.EDOW.eSaturday) != 0;
	}

	/// <summary>
	/// ORs one flag per checked box, for example Monday and Friday checked gives eMonday | eFriday,
	/// and no boxes checked returns eNone.
	/// </summary>
	public Shift.EDOW GetDOW()
	{
		Shift.EDOW result = Shift.EDOW.eNone;
		if (c_Sunday.Checked)
		{
			result |= Shift.EDOW.eSunday;
		}
		if (c_Monday.Checked)
		{
			result |= Shift.EDOW.eMonday;
		}
		if (c_Tuesday.Checked)
		{
			result |= Shift.EDOW.eTuesday;
		}
		if (c_Wednesday.Checked)
		{
			result |= Shift.EDOW.eWednesday;
		}
		if (c_Thursday.Checked)
		{
			result |= Shift.EDOW.eThursday;
		}
		if (c_Friday.Checked)
		{
			result |= Shift.EDOW.eFriday;
		}
		if (c_Saturday.Checked)
		{
			result |= Shift.EDOW.eSaturday;
		}
		return result;
	}

	/// <summary>
	/// Disabled boxes keep their existing Checked state, so bits in inDOW for days that are not
	/// allowed are ignored.
	/// </summary>
	public void SetDOW(Shift.EDOW inDOW)
	{
		if (c_Sunday.Enabled)
		{
			c_Sunday.Checked = (inDOW & Shift.EDOW.eSunday) != 0;
		}
		if (c_Monday.Enabled)
		{
			c_Monday.Checked = (inDOW & Shift.EDOW.eMonday) != 0;
		}
		if (c_Tuesday.Enabled)
		{
			c_Tuesday.Checked = (inDOW & Shift.EDOW.eTuesday) != 0;
		}
		if (c_Wednesday.Enabled)
		{
			c_Wednesday.Checked = (inDOW & Shift.EDOW.eWednesday) != 0;
		}
		if (c_Thursday.Enabled)
		{
			c_Thursday.Checked = (inDOW & Shift.EDOW.eThursday) != 0;
		}
		if (c_Friday.Enabled)
		{
			c_Friday.Checked = (inDOW & Shift.EDOW.eFriday) != 0;
		}
		if (c_Saturday.Enabled)
		{
			c_Saturday.Checked = (inDOW & Shift.EDOW.eSaturday) != 0;
		}
	}

	/// <summary>
	/// Each preset button goes through SetDOW, so a preset only checks or clears the days that are
	/// enabled.
	/// </summary>
	private void b_AllDays_Click(object sender, EventArgs e)
	{
		SetDOW(Shift.EDOW.eEveryday);
	}

	private void b_Weekdays_Click(object sender, EventArgs e)
	{
		SetDOW(Shift.EDOW.eWeekDays);
	}

	private void b_Weekends_Click(object sender, EventArgs e)
	{
		SetDOW(Shift.EDOW.eWeekends);
	}

	/// <summary>
	/// Cancel closes through its designer-set DialogResult.Cancel, while Save must set OK here;
	/// Enter and Escape map to these buttons because the control box is hidden.
	/// </summary>
	private void b_Save_Click(object sender, EventArgs e)
	{
		base.DialogResult = DialogResult.OK;
		Close();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HQ.Scheduling.ChooseDOW));
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this.b_Weekends = new System.Windows.Forms.Button();
		this.b_Weekdays = new System.Windows.Forms.Button();
		this.b_AllDays = new System.Windows.Forms.Button();
		this.c_Saturday = new System.Windows.Forms.CheckBox();
		this.c_Sunday = new System.Windows.Forms.CheckBox();
		this.c_Friday = new System.Windows.Forms.CheckBox();
		this.c_Thursday = new System.Windows.Forms.CheckBox();
		this.c_Wednesday = new System.Windows.Forms.CheckBox();
		this.c_Tuesday = new System.Windows.Forms.CheckBox();
		this.c_Monday = new System.Windows.Forms.CheckBox();
		this.b_Cancel = new System.Windows.Forms.Button();
		this.b_Save = new System.Windows.Forms.Button();
		this.groupBox1.SuspendLayout();
		base.SuspendLayout();
		resources.ApplyResources(this.groupBox1, "groupBox1");
		this.groupBox1.Controls.Add(this.b_Weekends);
		this.groupBox1.Controls.Add(this.b_Weekdays);
		this.groupBox1.Controls.Add(this.b_AllDays);
		this.groupBox1.Controls.Add(this.c_Saturday);
		this.groupBox1.Controls.Add(this.c_Sunday);
		this.groupBox1.Controls.Add(this.c_Friday);
		this.groupBox1.Controls.Add(this.c_Thursday);
		this.groupBox1.Controls.Add(this.c_Wednesday);
		this.groupBox1.Controls.Add(this.c_Tuesday);
		this.groupBox1.Controls.Add(this.c_Monday);
		this.groupBox1.Name = "groupBox1";
		this.groupBox1.TabStop = false;
		resources.ApplyResources(this.b_Weekends, "b_Weekends");
		this.b_Weekends.Name = "b_Weekends";
		this.b_Weekends.Click += new System.EventHandler(this.b_Weekends_Click);
		resources.ApplyResources(this.b_Weekdays, "b_Weekdays");
		this.b_Weekdays.Name = "b_Weekdays";
		this.b_Weekdays.Click += new System.EventHandler(this.b_Weekdays_Click);
		resources.ApplyResources(this.b_AllDays, "b_AllDays");
		this.b_AllDays.Name = "b_AllDays";
		this.b_AllDays.Click += new System.EventHandler(this.b_AllDays_Click);
		resources.ApplyResources(this.c_Saturday, "c_Saturday");
		this.c_Saturday.Name = "c_Saturday";
		resources.ApplyResources(this.c_Sunday, "c_Sunday");
		this.c_Sunday.Name = "c_Sunday";
		resources.ApplyResources(this.c_Friday, "c_Friday");
		this.c_Friday.Name = "c_Friday";
		resources.ApplyResources(this.c_Thursday, "c_Thursday");
		this.c_Thursday.Name = "c_Thursday";
		resources.ApplyResources(this.c_Wednesday, "c_Wednesday");
		this.c_Wednesday.Name = "c_Wednesday";
		resources.ApplyResources(this.c_Tuesday, "c_Tuesday");
		this.c_Tuesday.Name = "c_Tuesday";
		resources.ApplyResources(this.c_Monday, "c_Monday");
		this.c_Monday.Name = "c_Monday";
		resources.ApplyResources(this.b_Cancel, "b_Cancel");
		this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.b_Cancel.Name = "b_Cancel";
		resources.ApplyResources(this.b_Save, "b_Save");
		this.b_Save.Name = "b_Save";
		this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
		base.AcceptButton = this.b_Save;
		resources.ApplyResources(this, "$this");
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.CancelButton = this.b_Cancel;
		base.ControlBox = false;
		base.Controls.Add(this.b_Cancel);
		base.Controls.Add(this.b_Save);
		base.Controls.Add(this.groupBox1);
		base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		base.Name = "ChooseDOW";
		base.ShowIcon = false;
		base.ShowInTaskbar = false;
		this.groupBox1.ResumeLayout(false);
		base.ResumeLayout(false);
	}
}
