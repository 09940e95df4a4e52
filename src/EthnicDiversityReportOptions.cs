/*
 * Options dialog for the ethnic diversity report. The user picks all divisions or checked ones
 * from a list loaded from the divisions table, then a current or dated period and a
 * classification. OK builds a SQL count of employees grouped by title, race and gender, and shows
 * the result through ReportProxy. The SQL text and its parameters are built in two passes over the
 * same choices, so each placeholder appended in the first pass gets a value in the second. Two
 * static helpers, independent of the form, turn fixed-width and tab-separated input files into
 * text summaries.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.IO;

namespace HQ
{
	public class EthnicDiversityReportOptions : System.Windows.Forms.Form
	{
		ConnMgr								mConnMgr;
		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.RadioButton rb_AllDivisions;
		protected System.Windows.Forms.RadioButton rb_SelDivisions;
		protected System.Windows.Forms.CheckedListBox lv_Divisions;
		protected System.Windows.Forms.Button b_OK;
		protected System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox t_Year;
		private System.Windows.Forms.RadioButton rb_Yearly;
		private System.Windows.Forms.RadioButton rb_Current;
		private System.Windows.Forms.ComboBox cb_Classification;
		private System.Windows.Forms.RadioButton rb_EndYear;
		private System.Windows.Forms.RadioButton rb_StartYear;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EthnicDiversityReportOptions(ConnMgr inConnMgr)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			rb_AllDivisions.Checked = true;

			// Index 0 is selected up front so DoReport's classification branches always see a
			// valid index; the year defaults to the current year.
			cb_Classification.SelectedIndex			= 0;
			t_Year.Text								= DateTime.Now.Year.ToString();

			mConnMgr = inConnMgr;

			LoadData();
		}

		protected void LoadData()
		{
			string					inSQL = "SELECT * FROM divisions";
			Query					myQuery = new Query(mConnMgr, inSQL, "divisions", false);
			DataTable				table;

			table = myQuery.Run();
			myQuery.Close();

			foreach(DataRow row in table.Rows)
			{
				PKListItem			item = new PKListItem(row, row["Name"] as string);

				lv_Divisions.Items.Add(item);
			}
		}

		public bool AllDivisions
		{
			get {
				return rb_AllDivisions.Checked;
			}
		}

		/// <summary>
		/// Returns the keys of every division when all are chosen, otherwise only the checked ones;
		/// the order of this list drives the numbering of the division placeholders.
		/// </summary>
		public ArrayList SelectedDivisions
		{
			get {
				ArrayList		myList = new ArrayList(lv_Divisions.Items.Count);

				if(rb_AllDivisions.Checked)
				{
					foreach(PKListItem item in lv_Divisions.Items)
					{
						myList.Add(item.Key);
					}
				} else {
					foreach(PKListItem item in lv_Divisions.CheckedItems)
					{
						myList.Add(item.Key);
					}
				}

				return myList;
			}
		}

		protected void DoReport()
		{
			ArrayList			divisions = null;

			string				inSQL = "SELECT COUNT(*) as Count, Gender, titles.Descr as `Rank`, race.Descr as Race FROM employees LEFT JOIN titles ON titles.PK_Index=employees.FK_Titles LEFT JOIN race ON race.PK_Index=employees.Race WHERE Classification>=@ClassificationS AND Classification<=@ClassificationE";
			Query				myQuery;
			DataTable			table;

			// The current view filters only on Status; the other views filter on dates, chosen by
			// classification: 0 employed at any time in the range, 1 hired in it, 2 terminated in
			// it, 3 applied in it.
			if(rb_Current.Checked)
				inSQL += " AND Status<@Status";
			else
			{
				if(cb_Classification.SelectedIndex == 0)
					inSQL += " AND ((TermDate is null AND HireDate<=@EndDate) OR (TermDate is not null AND HireDate<=@EndDate AND TermDate>=@StartDate))";
				else if(cb_Classification.SelectedIndex == 1)
					inSQL += " AND (HireDate >= @StartDate AND HireDate<=@EndDate)";
				else if(cb_Classification.SelectedIndex == 2)
					inSQL += " AND (TermDate >= @StartDate AND TermDate<=@EndDate)";
				else if(cb_Classification.SelectedIndex == 3)
					inSQL += " AND AppDate>=@StartDate AND AppDate<=@EndDate";
			}

			if(!AllDivisions)
			{
				divisions = SelectedDivisions;
				// An empty selection returns without running a report or showing any message.
				if(divisions.Count == 0)
					return;

				// With two divisions this appends " AND (FK_Divisions=@FK_Divisions0 OR
				// FK_Divisions=@FK_Divisions1)".
				for(int i = 0; i < divisions.Count; i++)
				{
					if(i == 0)
						inSQL += " AND (";
					else
						inSQL += " OR ";

					inSQL += "FK_Divisions=@FK_Divisions" + i.ToString();
				}
				inSQL += ")";
			}

			inSQL += " GROUP BY employees.FK_Titles, employees.Race, employees.Gender";

			myQuery = new Query(mConnMgr, inSQL, "counselstmts", false);

			// Only the branch that matches the clauses appended above binds parameters, so the
			// current view never binds date values.
			if(rb_Current.Checked)
				myQuery.AddInputParameter("@Status", 300);
			else
			{
				// A non-numeric year makes int.Parse throw, and nothing here catches it.
				int			year = int.Parse(t_Year.Text);
				DateTime	start;
				DateTime	end;

				// Yearly spans the first to the last day of the year; the start-of-year choice
				// uses the first day for both bounds, and the end-of-year choice uses the last day
				// for both.
				if(rb_Yearly.Checked)
				{
					start = new DateTime(year, 1, 1);
					end = new DateTime(year, 12, 31);
				} else if(rb_StartYear.Checked) {
					start = new DateTime(year, 1, 1);
					end = new DateTime(start.Year, start.Month, start.Day);
				} else {
					start = new DateTime(year, 12, 31);
					end = new DateTime(start.Year, start.Month, start.Day);
				}

				myQuery.AddInputParameter("@StartDate", start);
				myQuery.AddInputParameter("@EndDate", end);
			}

			int					start_Classification;
			int					end_Classification;

			start_Classification = end_Classification = 0;

			// Only index 3 widens the classification range to start at 100; the other three bind
			// the same single value at both ends.
			switch(cb_Classification.SelectedIndex)
			{
				case 0 : // all employees
					start_Classification = 200;
					end_Classification = 200;
					break;
				case 1 : // hired only
					start_Classification = 200;
					end_Classification = 200;
					break;
				case 2 : // only terminated
					start_Classification = 200;
					end_Classification = 200;
					break;
				case 3 : // only applications
					start_Classification = 100;
					end_Classification = 200;
					break;
			}

			myQuery.AddInputParameter("@ClassificationS", start_Classification);
			myQuery.AddInputParameter("@ClassificationE", end_Classification);

			if(!AllDivisions)
			{
				int				idx = 0;

				// Keys are bound in the same order as the placeholder loop above, so
				// @FK_Divisions0 gets the first selected division.
				foreach(PrimaryKey key in divisions)
				{
					key.AddWhereParms(myQuery, "@FK_Divisions" + (idx++).ToString());
				}
			}

			table = myQuery.Run();
			myQuery.Close();

			// The report is shown, then the proxy is closed and disposed; the dialog stays open,
			// so only Cancel closes it.
			HQ.Reports.ReportProxy      tmp = new HQ.Reports.ReportProxy("Reports.EthnicDiversity", table, mConnMgr, true, null, null);
            tmp.DisplayReport("Ethnic Diversity Report");
			tmp.Close();
			tmp.Dispose();
		}

		/// <summary>
		/// Returns length characters starting at start and moves start past them; for example,
		/// start 0 and length 3 return characters 0 to 2 and leave start at 3. A line that is too
		/// short makes Substring throw.
		/// </summary>
		protected static string GetField(ref int start, int length, string inLine)
		{
			string			m = inLine.Substring(start, length);

			start = start + length;

			return m;
		}

		/// <summary>
		/// Only a parse failure returns inDefault; a short line still throws from Substring, which
		/// runs outside the try.
		/// </summary>
		protected static int GetField(ref int start, int length, string inLine, int inDefault)
		{
			string			m = GetField(ref start, length, inLine);
			try {
				return int.Parse(m);
			} catch {
				return inDefault;
			}
		}

		/// <summary>
		/// Reads fixed-width records from table1.dat in the working directory and writes a summary
		/// to table1_392.txt.
		/// </summary>
		public static void ParseEEOSpecialFile()
		{
			System.IO.StreamReader			reader = new StreamReader("table1.dat");
			System.IO.StreamWriter			writer = new StreamWriter("table1_392.txt");

			try {
				while(true)
				{
					string        line = reader.ReadLine();
					int			  index = 0;

					if(line == null)
						break;

					// The first four fields, 16 characters, are skipped; the code sits at 16 to
					// 22, the occupation at 23 to 25, and 7 more characters are skipped, so the
					// counts begin at offset 33.
					GetField(ref index, 3, line);
					GetField(ref index, 7, line);
					GetField(ref index, 2, line);
					GetField(ref index, 4, line);
					string		code = GetField(ref index, 7, line);
					string		occ = GetField(ref index, 3, line);
					GetField(ref index, 7, line);

					string		location = null;
					string		job = null;

					if(String.Compare(occ, "392") == 0)
						job = "Security Guards";
					else if(String.Compare(occ, "001") == 0)
						job = "Chief Executives";
					else if(String.Compare(occ, "002") == 0)
						job = "Managers";
					else if(String.Compare(occ, "012") == 0)
						job = "Financial Managers";
					else if(String.Compare(occ, "062") == 0)
						job = "Human Resources";
					else if(String.Compare(occ, "104") == 0)
						job = "Computer Support Specialist";
					else if(String.Compare(occ, "234") == 0)
						job = "Instructors";
					else if(String.Compare(occ, "373") == 0)
						job = "Supervisors";

					if(String.Compare(code, "48CS029") == 0)
						location = "Dallas";
					else if(String.Compare(code, "48CS082") == 0)
						location = "Fort Worth";
					else if(String.Compare(code, "48CS036") == 0)
						location = "El Paso";

					// Records whose location code or occupation code is not in the lists above are
					// skipped.
					if(location == null)
						continue;

					if(job == null)
						continue;

					// The total takes 9 characters, then 24 counts of 8 characters each follow; an
					// unparsable count becomes 0.
					int			total = GetField(ref index, 9, line, 0);
					int			col01 = GetField(ref index, 8, line, 0);
					int			col02 = GetField(ref index, 8, line, 0);
					int			col03 = GetField(ref index, 8, line, 0);
					int			col04 = GetField(ref index, 8, line, 0);
					int			col05 = GetField(ref index, 8, line, 0);
					int			col06 = GetField(ref index, 8, line, 0);
					int			col07 = GetField(ref index, 8, line, 0);
					int			col08 = GetField(ref index, 8, line, 0);
					int			col09 = GetField(ref index, 8, line, 0);
					int			col10 = GetField(ref index, 8, line, 0);
					int			col11 = GetField(ref index, 8, line, 0);
					int			col12 = GetField(ref index, 8, line, 0);
					int			col13 = GetField(ref index, 8, line, 0);
					int			col14 = GetField(ref index, 8, line, 0);
					int			col15 = GetField(ref index, 8, line, 0);
					int			col16 = GetField(ref index, 8, line, 0);
					int			col17 = GetField(ref index, 8, line, 0);
					int			col18 = GetField(ref index, 8, line, 0);
					int			col19 = GetField(ref index, 8, line, 0);
					int			col20 = GetField(ref index, 8, line, 0);
					int			col21 = GetField(ref index, 8, line, 0);
					int			col22 = GetField(ref index, 8, line, 0);
					int			col23 = GetField(ref index, 8, line, 0);
					int			col24 = GetField(ref index, 8, line, 0);

					// Women are col02 plus the even columns 04 to 24; minorities are all columns
					// 03 to 24, so col01 and col02 are left out of that sum. For example, a total
					// of 200 and 50 women prints 25.00%.
					float		evenSum = col04 + col06 + col08 + col10 + col12 + col14 + col16 + col18 + col20 + col22 + col24;
					float		tWomen = evenSum + col02;
					float		oddSum = col03 + col05 + col07 + col09 + col11 + col13 + col15 + col17 + col19 + col21 + col23;
					float		tMinority = evenSum + oddSum;

					writer.WriteLine("Location: {0}  Occupation: {1}", location, job);
					// The float division means a zero total yields an infinite or undefined
					// percentage instead of throwing.
					writer.WriteLine("\tTotal: {0:N0}  Women: {1:N0} ({2:N2}%)   Minority: {3:N0} ({4:N2}%)",
						total,
						tWomen, (tWomen / total * 100),
						tMinority, (tMinority / total * 100)
						);
					writer.WriteLine();
				}
			} catch {
			}

			writer.Close();
			reader.Close();
		}

		/// <summary>
		/// Reads "id&lt;TAB&gt;amount" lines from comp.txt, keeps the last amount seen for each run
		/// of lines with the same id (compared case-insensitively), and writes one summary line per
		/// matching employee record to comp_summary.txt.
		/// </summary>
		public static void ParseCompensationExportFile(ConnMgr inConnMgr)
		{
			System.IO.StreamReader			reader = new StreamReader("comp.txt");
			System.IO.StreamWriter			writer = new StreamWriter("comp_summary.txt");

			string				inSQL = "SELECT Gender,race.Descr as Race,divisions.Name as Division, titles.Descr as title FROM employees INNER JOIN Race ON employees.Race=Race.PK_Index INNER JOIN Titles ON employees.FK_Titles=Titles.PK_Index INNER JOIN Divisions ON employees.FK_Divisions=Divisions.PK_Index WHERE EmployeeID=@EmployeeID";
			Query				myQuery = new Query(inConnMgr, inSQL, "employees", false);

			try {
				string				ee = "";
				decimal				amt = 0.0M;

				while(true)
				{
					string        line = reader.ReadLine();
					if(line == null)
						break;

					// Splitting into at most two parts keeps any later tabs inside the amount
					// text; a line without a tab makes l[1] throw, which ends the loop.
					string[]		l = line.Split(new char[]{'\t'}, 2);
					string			x = l[0];
					decimal			y = decimal.Parse(l[1]);

					if(String.Compare(ee, x, true) == 0)
					{
						amt = y;
						continue;
					}

					// When the id changes, the previous id is written out, but only if its amount
					// is positive.
					if(amt > 0.0M)
					{
						// Three ID forms are tried: for id 123, they are "123", "DAL123" and
						// "VALMEMEX123". Every form that finds a row writes its own line.
						for(int i = 0; i < 3; i++)
						{
							myQuery.Reset(inSQL);

							string			empid = ee;

							switch(i)
							{
								case 0 : break;
								case 1 : empid = "DAL" + ee;break;
								case 2 : empid = "VALMEMEX" + ee;break;
							}

							myQuery.AddInputParameter("@EmployeeID", empid);
							DataTable			table = myQuery.Run();

							if(table.Rows.Count == 0)
								continue;

							DataRow				row = table.Rows[0];

							writer.WriteLine("{0}\t{1:N2}\t{2}\t{3}\t{4}\t{5}", ee, amt, row["Division"] as string, row["Gender"] as string, row["Race"] as string, row["Title"] as string);
						}
					}
					// The new id and amount become the pending pair, written out only when a
					// different id appears later.
					ee = x;
					amt = y;
				}
			} catch(Exception e) {
				string		m = e.Message;
			}

			myQuery.Close();
			reader.Close();
			writer.Close();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EthnicDiversityReportOptions));
            this.label1 = new System.Windows.Forms.Label();
            this.rb_AllDivisions = new System.Windows.Forms.RadioButton();
            this.rb_SelDivisions = new System.Windows.Forms.RadioButton();
            this.lv_Divisions = new System.Windows.Forms.CheckedListBox();
            this.b_OK = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rb_EndYear = new System.Windows.Forms.RadioButton();
            this.rb_StartYear = new System.Windows.Forms.RadioButton();
            this.t_Year = new System.Windows.Forms.TextBox();
            this.rb_Yearly = new System.Windows.Forms.RadioButton();
            this.rb_Current = new System.Windows.Forms.RadioButton();
            this.cb_Classification = new System.Windows.Forms.ComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // rb_AllDivisions
            // 
            resources.ApplyResources(this.rb_AllDivisions, "rb_AllDivisions");
            this.rb_AllDivisions.Checked = true;
            this.rb_AllDivisions.Name = "rb_AllDivisions";
            this.rb_AllDivisions.TabStop = true;
            this.rb_AllDivisions.CheckedChanged += new System.EventHandler(this.rb_AllDivisions_CheckedChanged);
            // 
            // rb_SelDivisions
            // 
            resources.ApplyResources(this.rb_SelDivisions, "rb_SelDivisions");
            this.rb_SelDivisions.Name = "rb_SelDivisions";
            this.rb_SelDivisions.CheckedChanged += new System.EventHandler(this.rb_SelDivisions_CheckedChanged);
            // 
            // lv_Divisions
            // 
            resources.ApplyResources(this.lv_Divisions, "lv_Divisions");
            this.lv_Divisions.CheckOnClick = true;
            this.lv_Divisions.Name = "lv_Divisions";
            // 
            // b_OK
            // 
            resources.ApplyResources(this.b_OK, "b_OK");
            this.b_OK.Name = "b_OK";
            this.b_OK.Click += new System.EventHandler(this.b_OK_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.rb_EndYear);
            this.groupBox1.Controls.Add(this.rb_StartYear);
            this.groupBox1.Controls.Add(this.t_Year);
            this.groupBox1.Controls.Add(this.rb_Yearly);
            this.groupBox1.Controls.Add(this.rb_Current);
            this.groupBox1.Controls.Add(this.cb_Classification);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // rb_EndYear
            // 
            resources.ApplyResources(this.rb_EndYear, "rb_EndYear");
            this.rb_EndYear.Name = "rb_EndYear";
            this.rb_EndYear.CheckedChanged += new System.EventHandler(this.rb_EndYear_CheckedChanged);
            // 
            // rb_StartYear
            // 
            resources.ApplyResources(this.rb_StartYear, "rb_StartYear");
            this.rb_StartYear.Name = "rb_StartYear";
            this.rb_StartYear.CheckedChanged += new System.EventHandler(this.rb_StartYear_CheckedChanged);
            // 
            // t_Year
            // 
            resources.ApplyResources(this.t_Year, "t_Year");
            this.t_Year.Name = "t_Year";
            // 
            // rb_Yearly
            // 
            resources.ApplyResources(this.rb_Yearly, "rb_Yearly");
            this.rb_Yearly.Name = "rb_Yearly";
            this.rb_Yearly.CheckedChanged += new System.EventHandler(this.rb_Yearly_CheckedChanged_1);
            // 
            // rb_Current
            // 
            resources.ApplyResources(this.rb_Current, "rb_Current");
            this.rb_Current.Checked = true;
            this.rb_Current.Name = "rb_Current";
            this.rb_Current.TabStop = true;
            // 
            // cb_Classification
            // 
            resources.ApplyResources(this.cb_Classification, "cb_Classification");
            this.cb_Classification.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Classification.Items.AddRange(new object[] {
            resources.GetString("cb_Classification.Items"),
            resources.GetString("cb_Classification.Items1"),
            resources.GetString("cb_Classification.Items2"),
            resources.GetString("cb_Classification.Items3")});
            this.cb_Classification.Name = "cb_Classification";
            // 
            // EthnicDiversityReportOptions
            // 
            this.AcceptButton = this.b_OK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_OK);
            this.Controls.Add(this.lv_Divisions);
            this.Controls.Add(this.rb_SelDivisions);
            this.Controls.Add(this.rb_AllDivisions);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EthnicDiversityReportOptions";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The division list is usable only while the selected-divisions choice is active; both
		/// radio handlers keep this in step.
		/// </summary>
		private void rb_AllDivisions_CheckedChanged(object sender, System.EventArgs e)
		{
			lv_Divisions.Enabled = !rb_AllDivisions.Checked;
		}

		private void rb_SelDivisions_CheckedChanged(object sender, System.EventArgs e)
		{
			lv_Divisions.Enabled = rb_SelDivisions.Checked;
		}

		private void b_OK_Click(object sender, System.EventArgs e)
		{
			this.DoReport();
		}

		private void rb_Current_CheckedChanged(object sender, System.EventArgs e)
		{
			t_Year.Enabled = !rb_Current.Checked;
		}

		/// <summary>
		/// Each of these handlers reads rb_Current rather than its own button, so any change among
		/// the period choices recomputes whether the year box is enabled.
		/// </summary>
		private void rb_Yearly_CheckedChanged_1(object sender, System.EventArgs e)
		{
			t_Year.Enabled = !rb_Current.Checked;
		}

		private void rb_StartYear_CheckedChanged(object sender, System.EventArgs e)
		{
			t_Year.Enabled = !rb_Current.Checked;
		}

		private void rb_EndYear_CheckedChanged(object sender, System.EventArgs e)
		{
			t_Year.Enabled = !rb_Current.Checked;
		}
	}
}
