/*
 * A modal dialog that assigns one scheduled polygraph to a station: a button for 1 to 8, free
 * text, a digit key, or none. The constructor disables each station button already held by another
 * open polygraph in the passed list, and it sets the paid box from whether a payment key exists.
 * Every way of choosing a station ends in DoAssignStation, which blocks an unpaid examinee-paid
 * polygraph, then stores the station, saves and closes with OK. Checking the paid box opens a
 * payment dialog and records the result.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using HQ.Accounting;
using HQ.Polygraphs;

namespace HQ
{
	public partial class AssignStation : Form
	{
		private ConnMgr mConnMgr;
		ScheduledPolygraph mPoly;
		/// <summary>
		/// True only while the constructor sets the paid box, so that setting it doesn't open the
		/// payment dialog from c_Paid_CheckedChanged.
		/// </summary>
		bool mLoading;

		public AssignStation(ConnMgr inConnMgr, ScheduledPolygraph inPoly, ArrayList inPolys)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mPoly = inPoly;

			mLoading = true;
			// A station is taken only by another polygraph that has a station and is open; the
			// current polygraph's own station stays selectable, and a station other than "1" to
			// "8" disables nothing.
			foreach (ScheduledPolygraph poly in inPolys)
			{
				if (poly == mPoly)
					continue;
				if (!poly.HasStation)
					continue;
				if (poly.CurStatus != Tests.ESchPolyStatus.eOpen)
					continue;
				switch (poly.Station)
				{
				case "1": b_Station1.Enabled = false; break;
				case "2": b_Station2.Enabled = false; break;
				case "3": b_Station3.Enabled = false; break;
				case "4": b_Station4.Enabled = false; break;
				case "5": b_Station5.Enabled = false; break;
				case "6": b_Station6.Enabled = false; break;
				case "7": b_Station7.Enabled = false; break;
				case "8": b_Station8.Enabled = false; break;
				default: break;
				}
			}
			switch (mPoly.PaymentBy)
			{
			// Examinee-paid is the only payment mode that DoAssignStation blocks when there is no
			// payment key.
			case Contract.EPaymentBy.eExaminee: c_Paid.ForeColor = Color.Red; break;
			}
			c_Paid.Checked = mPoly.PaymentKey != null;
			mLoading = false;
		}

		private void DoAssignStation(int inStation)
		{
			DoAssignStation(inStation.ToString());
		}

        /// <summary>
        /// A null station clears the assignment. The payment check runs before any change, so a
        /// refused call leaves mPoly and the dialog as they were.
        /// </summary>
        private void DoAssignStation(string? inStation)
        {
			switch (mPoly.PaymentBy)
			{
			case Contract.EPaymentBy.eExaminee:
				if (mPoly.PaymentKey == null)
				{
					MessageBox.Show(this, PolygraphsLocalization.s_PaymentRequired, PolygraphsLocalization.s_ErrorTitle);
					return;
				}
				break;
			default:
				break;
			}
            mPoly.Station = inStation;
            mPoly.UpdateItems();
            ScheduleOnePolygraph.DoSave(mConnMgr, mPoly);
			DialogResult = DialogResult.OK;
			Close();
		}
		private void b_Station1_Click(object sender, EventArgs e)
		{
			DoAssignStation(1);
		}

		private void b_Station2_Click(object sender, EventArgs e)
		{
			DoAssignStation(2);
		}

		private void b_Station3_Click(object sender, EventArgs e)
		{
			DoAssignStation(3);
		}

		private void b_Station4_Click(object sender, EventArgs e)
		{
			DoAssignStation(4);
		}

		private void b_Station5_Click(object sender, EventArgs e)
		{
			DoAssignStation(5);
		}

		private void b_Station6_Click(object sender, EventArgs e)
		{
			DoAssignStation(6);
		}

		private void b_Station7_Click(object sender, EventArgs e)
		{
			DoAssignStation(7);
		}

		private void b_Station8_Click(object sender, EventArgs e)
		{
			DoAssignStation(8);
		}

		private void b_Other_Click(object sender, EventArgs e)
		{
			if (t_Other.Text.Length == 0)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_StationIDRequired);
				return;
			}
			DoAssignStation(t_Other.Text);
		}

		/// <summary>
		/// The digit becomes the station string, so pressing 3 assigns "3". Handled keeps the key
		/// from reaching the focused control.
		/// </summary>
		private void AssignStation_KeyPress(object? sender, KeyPressEventArgs e)
		{
			if (Char.IsDigit(e.KeyChar))
			{
				e.Handled = true;
				DoAssignStation(e.KeyChar.ToString());
			}
		}

		private void b_None_Click(object? sender, EventArgs e)
		{
			DoAssignStation((string?)null);
		}

        /// <summary>
        /// Only checking the box acts. An existing payment opens for editing; otherwise a new one
        /// is prefilled from the employee, division, fee and whether the client pays. Cancel stores
        /// nothing.
        /// </summary>
        private void c_Paid_CheckedChanged(object? sender, EventArgs e)
        {
			if (mLoading)
				return;
			if (!c_Paid.Checked)
				return;
			PaymentInfo? pi = mPoly.GetPayment(mConnMgr);
			PaymentDetails pd = pi == null ?
				new(mConnMgr, (PrimaryKey.EOwner.eEmployee,mPoly.EmployeeKey), PolygraphsLocalization.s_PaymentTypePoly, mPoly.Division, mPoly.Fee,
					mPoly.PaymentBy == Contract.EPaymentBy.eClient, false, false) :
				new(mConnMgr, pi, false, false);
			if (pd.ShowDialog(this) == DialogResult.Cancel)
				return;
			mPoly.SetPayment(mConnMgr, pd.Payment);
		}
    }
}
