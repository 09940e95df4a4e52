/*
 * Dialog that edits a TestValue_Period's start and end in place, each as a whole-number length
 * plus a duration unit chosen by list position.
 */
using System;
using System.Windows.Forms;

namespace HQ.CriteriaSys
{
	public partial class SelectPeriod : Form
	{
		private TestValue_Period mPeriod;

		public SelectPeriod( TestValue_Period inPeriod )
		{
			InitializeComponent();
			mPeriod = inPeriod;
			t_From.Text = mPeriod.Start.Length.ToString();
			// The combo box index and the EDuration value correspond by position, in both
			// directions.
			cb_From.SelectedIndex = (int)(mPeriod.Start.Duration);
			t_To.Text = mPeriod.End.Length.ToString();
			cb_To.SelectedIndex = (int)(mPeriod.End.Duration);
		}

		/// <summary>
		/// int.Parse rejects non-integer text; the exception is swallowed before DialogResult is
		/// set, so the dialog stays open.
		/// </summary>
		private void b_Save_Click( object sender, EventArgs e )
		{
			try
			{
				mPeriod.Start.Length  = (decimal)int.Parse( t_From.Text );
				mPeriod.Start.Duration = (TestValue_Period.EDuration)cb_From.SelectedIndex;
				mPeriod.End.Length  = (decimal)int.Parse( t_To.Text );
				mPeriod.End.Duration = (TestValue_Period.EDuration)cb_To.SelectedIndex;
				mPeriod.ComputeDisplayValue();
				DialogResult = DialogResult.OK;
				Close();
			}
			catch
			{
			}
		}
	}
}
