/*
 * Static entry points that open accounting reports. ARPRReport just shows the ARPRAnalysis dialog
 * over the given connection. DeductionsReport asks for divisions, then queries deductions joined
 * with employee, type and division names. It adds a readable payment-type column and hands the
 * table to ReportProxy.
 */
using System.Data;
using System.Windows.Forms;

using HQ.Reports;

namespace HQ.Accounting
	{
	class GeneralAcct
		{

		//------------------------------ ARPRReport ------------------------------

		/// <summary>
		/// Show the pay rate report.
		/// </summary>

		public static void ARPRReport(ConnMgr        inConnMgr)
			{
			ARPRAnalysis	arpra	= new ARPRAnalysis(inConnMgr);
			arpra.ShowDialog();
			}


		//----------------------------- DeductionsReport -------------------------

		/// <summary>
		/// Display a report showing current deductions.
		/// </summary>

		public static void DeductionsReport(ConnMgr inConnMgr)
			{
			// Choosing Cancel returns before any query runs.
			SelectDivision theDivScan = new SelectDivision(inConnMgr, PrimaryKey.EOwner.eUser, null, false);

			if (theDivScan.ShowDialog() == DialogResult.Cancel)
				return;

			// A null selection means no division filter; otherwise BuildList turns the chosen keys
			// into the list text used after IN.
			string theDivSel	=	(theDivScan.SelectedDivisions != null)
										? PrimaryKey.BuildList(theDivScan.SelectedDivisions)
										: null;

			string theSql   =  "SELECT FirstName, LastName, EmployeeID, deductiontypes.Name AS DedTypeName,"
							 + "Balance, NoBalance, StartDate, empdeductions.Comments, OnHold, "
							 + "PaymentRate, PaymentType, Descr,divisions.Name AS DivName "
			                 + "FROM empdeductions "
							 + "LEFT JOIN deductiontypes ON empdeductions.FK_DeductionTypes=deductiontypes.PK_Index "
							 + "INNER JOIN employees ON employees.PK_Index=empdeductions.FK_Employees "
							 + "LEFT JOIN divisions ON empdeductions.FK_Divisions=divisions.PK_Index "
							 + "WHERE empdeductions.Status=@Status AND employees.Status<@EmpStatus "
							 + "AND employees.Classification=@Classification";

			// Deductions with no division are kept alongside those in the selected divisions.
			if (theDivSel != null)
				theSql  +=   " AND (empdeductions.FK_Divisions IS NULL OR "
						   + "empdeductions.FK_Divisions IN " + theDivSel + ")";

			theSql	+= " ORDER BY LastName, FirstName";

			Query	theQuery	= new Query(inConnMgr, theSql, "empdeductions", false);
			theQuery.AddInputParameter("@Status", 0);
			theQuery.AddInputParameter("@EmpStatus", 300);
			theQuery.AddInputParameter("@Classification", 200);

			DataTable	theData	= theQuery.Run();
			theQuery.Close();

			// The name comes from Employee.PaymentTypeName, so the column is filled in code after
			// the query. The (int) unboxing requires PaymentType to arrive as a 32-bit integer, or
			// the cast throws.
			theData.Columns.Add("PaymentTypeStr");
			foreach (DataRow theRow in theData.Rows)
				theRow["PaymentTypeStr"]    = Employee.PaymentTypeName((Employee.EDedPaymentType)(int)theRow["PaymentType"]);

			// The EmpDeductions layout receives the finished table, and its title comes from the
			// localization strings.
			ReportProxy theReport   = new ReportProxy("EmpDeductions", theData, inConnMgr, true, (CLang)null, (PrimaryKey)null);
			theReport.DisplayReport(AccountingLocalization.s_RptEmpDeds);
			}
		}
	}
