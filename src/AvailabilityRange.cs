using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// One day of the Availability window: up to two time ranges, each switched on by its check
	/// box. Times are kept as in sch_availability, hours of the day as a float (9:30 = 9.5).
	/// </summary>
	public class AvailabilityRange : UserControl
	{
		private Label l_DOW;
		private CheckBox[] mUse = new CheckBox[2];
		private DateTimePicker[] mStart = new DateTimePicker[2];
		private DateTimePicker[] mEnd = new DateTimePicker[2];
		private PrimaryKey mKey;
		private bool mChanged;
		private bool mSetting;

		public AvailabilityRange()
		{
			l_DOW = new Label();
			l_DOW.Location = new Point(0, 4);
			l_DOW.Size = new Size(80, 20);
			Controls.Add(l_DOW);
			for (int i = 0; i < 2; i++)
			{
				int x = 85 + i * 250;
				mUse[i] = new CheckBox();
				mUse[i].Location = new Point(x, 2);
				mUse[i].Size = new Size(20, 20);
				mUse[i].CheckedChanged += Range_Changed;
				mStart[i] = NewTimePicker(x + 22);
				mEnd[i] = NewTimePicker(x + 132);
				Controls.Add(mUse[i]);
				Controls.Add(mStart[i]);
				Controls.Add(mEnd[i]);
			}
			Size = new Size(590, 26);
			ClearRanges();
		}

		private DateTimePicker NewTimePicker(int inX)
		{
			DateTimePicker picker = new DateTimePicker();
			picker.Format = DateTimePickerFormat.Time;
			picker.ShowUpDown = true;
			picker.Location = new Point(inX, 2);
			picker.Size = new Size(105, 20);
			picker.ValueChanged += Range_Changed;
			return picker;
		}

		private void Range_Changed(object sender, EventArgs e)
		{
			UpdateEnabled();
			if (!mSetting)
				mChanged = true;
		}

		private void UpdateEnabled()
		{
			for (int i = 0; i < 2; i++)
			{
				mStart[i].Enabled = mUse[i].Checked;
				mEnd[i].Enabled = mUse[i].Checked;
			}
		}

		/// <summary>
		/// Edited since it was loaded or reset; only changed days are saved.
		/// </summary>
		public bool Changed
		{
			get { return mChanged; }
			set { mChanged = value; }
		}

		/// <summary>
		/// A stored row has been loaded into this day.
		/// </summary>
		public bool HasKey
		{
			get { return mKey != null; }
		}

		public void SetDOW(string inDay)
		{
			l_DOW.Text = inDay;
		}

		/// <summary>
		/// Shows a sch_availability row; a null start leaves that range off.
		/// </summary>
		public void SetRecord(DataRow inRow)
		{
			mKey = new PrimaryKey(inRow);
			mSetting = true;
			SetRange(0, inRow, "Start1", "End1");
			SetRange(1, inRow, "Start2", "End2");
			mSetting = false;
			UpdateEnabled();
			mChanged = false;
		}

		private void SetRange(int inIndex, DataRow inRow, string inStart, string inEnd)
		{
			bool set = !inRow.IsNull(inStart) && !inRow.IsNull(inEnd);
			mUse[inIndex].Checked = set;
			if (set)
			{
				mStart[inIndex].Value = ToTime((float)inRow[inStart]);
				mEnd[inIndex].Value = ToTime((float)inRow[inEnd]);
			}
		}

		/// <summary>
		/// False when the range is off; otherwise its start and end as hours of the day.
		/// </summary>
		public bool GetRange(int inIndex, ref float outStart, ref float outEnd)
		{
			if (!mUse[inIndex].Checked)
				return false;
			outStart = (float)mStart[inIndex].Value.TimeOfDay.TotalHours;
			outEnd = (float)mEnd[inIndex].Value.TimeOfDay.TotalHours;
			return true;
		}

		/// <summary>
		/// Takes the other day's ranges; the day then counts as changed.
		/// </summary>
		public void Copy(AvailabilityRange inOther)
		{
			for (int i = 0; i < 2; i++)
			{
				mUse[i].Checked = inOther.mUse[i].Checked;
				mStart[i].Value = inOther.mStart[i].Value;
				mEnd[i].Value = inOther.mEnd[i].Value;
			}
			mChanged = true;
		}

		/// <summary>
		/// Switches both ranges off; the day counts as changed, so it is saved as unavailable.
		/// </summary>
		public void ClearAll()
		{
			ClearRanges();
			mChanged = true;
		}

		/// <summary>
		/// Back to an empty, unloaded, unchanged day.
		/// </summary>
		public void Reset()
		{
			ClearRanges();
			mKey = null;
			mChanged = false;
		}

		private void ClearRanges()
		{
			mSetting = true;
			for (int i = 0; i < 2; i++)
			{
				mUse[i].Checked = false;
				mStart[i].Value = DateTime.Today.AddHours(8);
				mEnd[i].Value = DateTime.Today.AddHours(17);
			}
			mSetting = false;
			UpdateEnabled();
		}

		private static DateTime ToTime(float inHours)
		{
			return DateTime.Today.AddMinutes(Math.Round(inHours * 60));
		}
	}
}
