using System;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Reads the magnetic stripe of a Texas driver licence or ID card (AAMVA layout: track 1
	/// %TX city^name^address^?, track 2 ;IIN number=YYMM CCYYMMDD?, track 3 %.. zip, class, sex..?)
	/// and shows whether it is current. EditPerson and VerifyEmployee use the parsing helpers.
	/// </summary>
	public class VerifyDL : Form
	{
		private TextBox t_Scan;
		private Button b_Verify;
		private Button b_Close;
		private Label l_Result;

		public VerifyDL()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Reads the next field from inPos: up to inLength characters (0 = no limit) or up to
		/// inDelimiter, which is passed over. Past the end of the data the field is empty.
		/// </summary>
		public static string ExtractField(string inData, ref int ioPos, int inLength)
		{
			return ExtractField(inData, ref ioPos, inLength, '\0');
		}

		public static string ExtractField(string inData, ref int ioPos, int inLength, char inDelimiter)
		{
			int start = ioPos;
			while (ioPos < inData.Length && (inLength == 0 || ioPos - start < inLength))
			{
				if (inDelimiter != '\0' && inData[ioPos] == inDelimiter)
					break;
				ioPos++;
			}
			string field = inData.Substring(start, ioPos - start);
			if (inDelimiter != '\0' && ioPos < inData.Length && inData[ioPos] == inDelimiter)
				ioPos++;
			return field;
		}

		/// <summary>
		/// The fields of a Texas licence swipe: 0 last name, 1 first, 2 middle, 3 street, 4 city,
		/// 5 state, 6 zip, 7 licence number, 8 expiration (YYMM), 9 class, 10 date of birth
		/// (CCYYMMDD), 11 sex (1 or M male, 2 or F female). Null when the data is not such a swipe;
		/// fields of a missing third track stay null.
		/// </summary>
		public static string[] ParseScanData(string inData)
		{
			string[] fields = new string[12];
			int pos = 0;
			if (ExtractField(inData, ref pos, 1) != "%")
				return null;
			fields[5] = ExtractField(inData, ref pos, 2);
			fields[4] = ExtractField(inData, ref pos, 13, '^').Trim();
			string[] name = ExtractField(inData, ref pos, 35, '^').Split('$');
			fields[0] = name[0].Trim();
			fields[1] = name.Length > 1 ? name[1].Trim() : "";
			fields[2] = name.Length > 2 ? name[2].Trim() : "";
			fields[3] = ExtractField(inData, ref pos, 29, '^').Trim();
			ExtractField(inData, ref pos, 0, '?');

			if (ExtractField(inData, ref pos, 1) != ";")
				return null;
			ExtractField(inData, ref pos, 6);
			fields[7] = ExtractField(inData, ref pos, 13, '=');
			fields[8] = ExtractField(inData, ref pos, 4);
			fields[10] = ExtractField(inData, ref pos, 8);
			ExtractField(inData, ref pos, 0, '?');
			if (fields[8].Length != 4 || fields[10].Length != 8)
				return null;

			if (ExtractField(inData, ref pos, 1) == "%")
			{
				ExtractField(inData, ref pos, 2);
				fields[6] = ExtractField(inData, ref pos, 11).Trim();
				if (fields[6].Length > 5)
					fields[6] = fields[6].Substring(0, 5);
				fields[9] = ExtractField(inData, ref pos, 2).Trim();
				ExtractField(inData, ref pos, 14);
				fields[11] = ExtractField(inData, ref pos, 1);
			}
			return fields;
		}

		private void b_Verify_Click(object sender, EventArgs e)
		{
			bool expired;
			l_Result.Text = Describe(t_Scan.Text.Trim(), DateTime.Today, out expired);
			l_Result.ForeColor = expired ? Color.Red : Color.DarkGreen;
			t_Scan.SelectAll();
		}

		/// <summary>
		/// What the window shows for a swipe on a given day: holder, address, licence number and
		/// expiry (EXPIRED once past), birth date and age; an unreadable swipe says so and counts
		/// as expired (shown in red).
		/// </summary>
		public static string Describe(string inSwipe, DateTime inToday, out bool outExpired)
		{
			string[] fields = ParseScanData(inSwipe);
			if (fields == null)
			{
				outExpired = true;
				return "The scan is not a readable driver licence.";
			}
			DateTime dob = new DateTime(int.Parse(fields[10].Substring(0, 4)), int.Parse(fields[10].Substring(4, 2)), int.Parse(fields[10].Substring(6, 2)));
			// A licence is good through the last day of its expiration month.
			DateTime expires = new DateTime(2000 + int.Parse(fields[8].Substring(0, 2)), int.Parse(fields[8].Substring(2, 2)), 1).AddMonths(1).AddDays(-1);
			int age = inToday.Year - dob.Year;
			if (inToday < dob.AddYears(age))
				age--;
			outExpired = expires < inToday;
			return string.Format("{0}, {1} {2}\r\n{3}\r\n{4}, {5} {6}\r\nLicence {7} ({8}) expires {9}{10}\r\nBorn {11} (age {12})",
				fields[0], fields[1], fields[2], fields[3], fields[4], fields[5], fields[6],
				fields[7], fields[5], expires.ToShortDateString(), outExpired ? " - EXPIRED" : "",
				dob.ToShortDateString(), age);
		}

		private void InitializeComponent()
		{
			Label label1 = new Label();
			t_Scan = new TextBox();
			b_Verify = new Button();
			b_Close = new Button();
			l_Result = new Label();
			SuspendLayout();

			label1.Text = "Swipe the licence:";
			label1.AutoSize = true;
			label1.Location = new Point(12, 12);

			t_Scan.Location = new Point(12, 32);
			t_Scan.Size = new Size(380, 20);
			t_Scan.Name = "t_Scan";

			b_Verify.Text = "Verify";
			b_Verify.Location = new Point(398, 30);
			b_Verify.Name = "b_Verify";
			b_Verify.Click += b_Verify_Click;

			l_Result.Location = new Point(12, 64);
			l_Result.Size = new Size(460, 90);
			l_Result.Name = "l_Result";

			b_Close.Text = "Close";
			b_Close.DialogResult = DialogResult.Cancel;
			b_Close.Location = new Point(398, 160);
			b_Close.Name = "b_Close";

			AcceptButton = b_Verify;
			CancelButton = b_Close;
			ClientSize = new Size(484, 195);
			Controls.Add(label1);
			Controls.Add(t_Scan);
			Controls.Add(b_Verify);
			Controls.Add(l_Result);
			Controls.Add(b_Close);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "VerifyDL";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Verify Driver Licence";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
