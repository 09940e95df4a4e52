/*
 * Checks one pay period of regular and overtime pay for one employee and stores the result in the
 * acct_otverifier table. Typing a 9-character ID sets mEmployee. Verify and Enter call DoVerify,
 * which parses the date and amounts into the shared m-fields and runs Calculate. Enter then saves
 * the row through DoSave, either inserting it or replacing an existing row for the same employee
 * and pay day. Recalc-DB loads every stored row into those same fields, reruns Calculate and
 * rewrites the row, so Calculate must always run after the input fields are filled.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.App
{
	public class OvertimeVerifier : System.Windows.Forms.Form
	{
		private HQ.ConnMgr				mConnMgr;
		/// <summary>
		/// Holds what NonQuery.Run returned for the most recent DoSave, whether that save came from
		/// Enter or from Recalc-DB. It stays null until the first save.
		/// </summary>
		private HQ.PrimaryKey			mLastEntry;
		/// <summary>
		/// Reset to null on every ID edit, and set only when exactly one employee row matches. This
		/// lets DoVerify reject an ID that is partly typed or not found.
		/// </summary>
		private HQ.PrimaryKey			mEmployee;
		/// <summary>
		/// For a dated entry this is the pay day; in annual mode it is January 1 of the entered
		/// year.
		/// </summary>
		private System.DateTime			mPayDay;
		private bool					mAnnual;
		private bool					mHasErrors;
		/// <summary>
		/// Raw inputs from the text boxes; a blank box counts as 0.
		/// </summary>
		private decimal					mRHours;
		private decimal					mRPay;
		private decimal					mOT1Hours;
		private decimal					mOT1Pay;
		private decimal					mOT2Hours;
		private decimal					mOT2Pay;
		/// <summary>
		/// Set by Calculate from the inputs; each rate is 0 when its hours are 0.
		/// </summary>
		private decimal					mRRate;
		private decimal					mOTRate;
		private decimal					mOT2Rate;
		private decimal					mEOTRate;
		private decimal					mOTDelta;
		/// <summary>
		/// mOwed is mOT1OT, plus mOT2OT when the OT2 rate is in range. Calculate sets mHasErrors
		/// when mOwed is at least 1.0.
		/// </summary>
		private decimal					mOwed;
		private decimal					mOT1OT;
		private decimal					mOT2OT;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_EmpID;
		private System.Windows.Forms.Label l_Name;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_RHours;
		private System.Windows.Forms.TextBox t_RPay;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_OT1Pay;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox t_OT1Hours;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox t_OT2Pay;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox t_OT2Hours;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox c_Annual;
		private System.Windows.Forms.Button b_Enter;
		private System.Windows.Forms.Button b_Stop;
		private System.Windows.Forms.Button b_Verify;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label l_EOTRate;
		private System.Windows.Forms.Label l_OTRate;
		private System.Windows.Forms.Label l_RRate;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label l_Result;
		private System.Windows.Forms.TextBox t_Date;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label l_ResName;
		private System.Windows.Forms.Button b_CalcDB;
		private System.Windows.Forms.Button b_DeleteLast;

		public OvertimeVerifier(ConnMgr inConnMgr)
		{
			InitializeComponent();

			mConnMgr	= inConnMgr;

			// mAnnual starts false and inSetupForNext is false, so this empties the ID and amount
			// boxes and focuses the ID box.
			ClearFields(true,false,true);
		}

		/// <summary>
		/// Which fields get cleared depends on the three flags. In setup-for-next mode on a dated
		/// entry, the ID is kept and the date moves 14 days ahead. For example, 12/20 becomes 1/3
		/// of the next year, so the year changes and the date and ID are cleared instead.
		/// </summary>
		private void ClearFields(bool inClearData, bool inSetupForNext, bool inClearResults)
		{
			if (inClearData)
			{
				if (inSetupForNext && !mAnnual)
				{
					DateTime	tryNext	= mPayDay.AddDays(14.0);

					if (tryNext.Year != mPayDay.Year)
					{
						t_Date.Text		= "";
						t_EmpID.Text	= "";
						l_Name.Text		= "";
						t_Date.Focus();
					}
					else
					{
						mPayDay			= tryNext;
						t_Date.Text		= mPayDay.ToShortDateString();
						t_RHours.Focus();
					}
				}
				else
				{
					// Emptying a non-empty ID raises t_EmpID_TextChanged, which sets mEmployee
					// back to null.
					t_EmpID.Text		= "";
					l_Name.Text			= "";
					t_EmpID.Focus();
				}

				t_RHours.Text			= "";
				t_RPay.Text				= "";
				t_OT1Hours.Text			= "";
				t_OT1Pay.Text			= "";
				t_OT2Hours.Text			= "";
				t_OT2Pay.Text			= "";
			}

			if (inClearResults)
			{
				l_ResName.Text			= "";
				l_RRate.Text			= "";
				l_Result.Text			= "";
				l_OTRate.Text			= "";
				l_EOTRate.Text			= "";
			}
		}

		/// <summary>
		/// Returns false when the employee is missing, the date is invalid, or the user rejects the
		/// pay rate. The m-fields are already overwritten before the rate prompt, so a later save
		/// would use them. Blank amount boxes count as 0; any other text must parse as a decimal,
		/// or decimal.Parse throws FormatException.
		/// </summary>
		private bool DoVerify(bool inShowResults)
		{
			bool	isGood	= true;
			
			if (mEmployee == null)
			{
				MessageBox.Show(this,"Invalid employee!","Error");
				return false;
			}

			if (c_Annual.Checked)
			{
				try
				{
					// In annual mode the date box holds a year, accepted from 2000 up to the
					// current year.
					int iYear = int.Parse(t_Date.Text);
					
					if (iYear < 2000 || iYear > DateTime.Today.Year)
					{
						isGood	= false;
					}
					
					if (mPayDay.Year != iYear)
					{
						mPayDay	= new DateTime(iYear,1,1);
					}
				}
				catch
				{
					isGood	= false;
				}
			}
			else
			{
				try
				{
					mPayDay	= DateTime.Parse(t_Date.Text);
				}
				catch
				{
					isGood	= false;
				}
			}

			if (!isGood)
			{
				MessageBox.Show(this,"Invalid date!  Please make sure that the Annual checkbox is set correctly and that the date is entered in the correct format.","Error");
				return false;
			}

			// mAnnual is updated only after the date has passed validation.
			mAnnual	= c_Annual.Checked;

			mRHours		= t_RHours.Text.Length==0 ? 0.0m : decimal.Parse(t_RHours.Text);
			mRPay		= t_RPay.Text.Length==0 ? 0.0m : decimal.Parse(t_RPay.Text);
			mOT1Hours	= t_OT1Hours.Text.Length==0 ? 0.0m : decimal.Parse(t_OT1Hours.Text);
			mOT1Pay		= t_OT1Pay.Text.Length==0 ? 0.0m : decimal.Parse(t_OT1Pay.Text);
			mOT2Hours	= t_OT2Hours.Text.Length==0 ? 0.0m : decimal.Parse(t_OT2Hours.Text);
			mOT2Pay		= t_OT2Pay.Text.Length==0 ? 0.0m : decimal.Parse(t_OT2Pay.Text);

			Calculate();

			// If there are no regular hours, mRRate is 0, so this prompt always appears in that
			// case. The default button is No.
			if (mRRate < 5 || mRRate > 30)
			{
				if (MessageBox.Show(this,"The payrate appears to be incorrect.  Do you want to accept this value?","POssible Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				{
					return false;
				}
			}

			if (!inShowResults)
			{
				return true;
			}

			l_ResName.Text	= l_Name.Text;
			l_RRate.Text	= mRRate.ToString("C2");
			l_OTRate.Text	= mOTRate.ToString("C2");
			l_EOTRate.Text	= mEOTRate.ToString("C2");

			// The red result uses mOwed > 0, while mHasErrors needs at least 1.0. An amount owed
			// of 0.50 shows red but is saved with HasError false.
			if (mOwed > 0.0m)
			{
				l_Result.Text		= string.Format("OT: {0}  Bonus: {1}",mOT1OT>0.0m ? "Yes" : "No",mOT2OT>0.0m ? "Yes" : "No");
				l_Result.ForeColor	= Color.Red;
			}
			else
			{
				l_Result.Text		= "No problem found";
				l_Result.ForeColor	= Color.DarkGreen;
			}
			
			return true;
		}

		/// <summary>
		/// Worked example: 80 regular hours for 800 gives RRate 10 and EOTRate 15. OT1 of 10 hours
		/// for 120 gives OTRate 12, so the delta is 3 and OT1OT is 30. OT2 of 10 hours for 10 gives
		/// OT2Rate 1.0, and OT2OT = 10/(90*2)*10 ≈ 0.56. Owed is then about 30.56. Overtime paid
		/// above 1.5x makes mOT1OT negative.
		/// </summary>
		private void Calculate()
		{
			mRRate		= mRHours==0.0m ? 0.0m : mRPay/mRHours;
			mOTRate		= mOT1Hours==0.0m ? 0.0m : mOT1Pay/mOT1Hours;
			mEOTRate	= mRRate*1.5m;
			mOTDelta	= mEOTRate-mOTRate;
			mOT1OT		= mOTDelta*mOT1Hours;

			mOwed		= mOT1OT;

			mOT2Rate	= mOT2Hours==0.0m ? 0.0m : mOT2Pay/mOT2Hours;	

			// An OT2 rate outside 0.5 to 2.0 adds nothing. That includes zero OT2 hours, which
			// give a rate of 0.
			if (mOT2Rate >= 0.5m && mOT2Rate <= 2.0m)
			{
				if (mOT1Hours+mRHours == 0.0m)
				{
					mOT2OT	= 0.0m;
				}
				else
				{
					mOT2OT	= mOT1Hours/((mOT1Hours+mRHours)*2.0m)*mOT2Pay;
				}

				mOwed	+= mOT2OT;
			}
			else
			{
				mOT2OT	= 0.0m;
			}

			mHasErrors	= mOwed>=1.0m;
		}

		private void b_Verify_Click(object sender, System.EventArgs e)
		{
			DoVerify(true);
		}

		/// <summary>
		/// Looks for an existing row with the same employee and pay day. Yes updates that row, No
		/// inserts another row anyway, and Cancel (the default) saves nothing.
		/// </summary>
		private void b_Enter_Click(object sender, System.EventArgs e)
		{
			if (!DoVerify(true))
			{
				return;
			}

			string		lookFor	= "SELECT PK_Index FROM acct_otverifier WHERE FK_Employees=@FK_Employees AND PayDay=@PayDay";
			Query		lookQ		= new Query(mConnMgr,lookFor,"acct_otverifier",false);

			lookQ.AddInputParameter("@FK_Employees",mEmployee);
			lookQ.AddInputParameter("@PayDay",mPayDay);

			DataTable	lookTable	= lookQ.Run();

			lookQ.Close();

			PrimaryKey	saveKey		= null;

			if (lookTable.Rows.Count > 0)
			{
				DialogResult	result	= MessageBox.Show(this,"This appears to be a duplicate entry.  Do you want to replace the existing entry with the new one?","Duplicate Entry", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);

				if (result == DialogResult.Cancel)
				{
					return;
				}

				if (result == DialogResult.Yes)
				{
					saveKey	= new PrimaryKey(lookTable.Rows[0],PrimaryKey.EOwner.eUnknown);
				}
			}

			DoSave(saveKey);

			// Results stay on screen while the inputs are cleared and the date advances for the
			// next period.
			ClearFields(true,true,false);
		}

		/// <summary>
		/// Uses the same SET list for INSERT and UPDATE. Only UPDATE gets the primary-key WHERE
		/// clause and its parameters, which are added before the data parameters. The return value
		/// of Run becomes mLastEntry.
		/// </summary>
		private void DoSave(NonQuery q, PrimaryKey inKey)
		{
			string		mainFormat	= inKey == null ? "INSERT " : "UPDATE ";

			mainFormat	+= "acct_otverifier SET FK_Employees=@FK_Employees,PayDay=@PayDay, Annual=@Annual, RRate=@RRate, RHours=@RHours, RPay=@RPay,OTHours=@OTHOurs, OTRate=@OTRate, OTPay=@OTPay, EOTRate=@EOTRate,OT2Hours=@OT2Hours, OT2Pay=@OT2Pay, OT2Rate=@OT2Rate,HasError=@HasError, Owed=@Owed, OT1OT=@OT1OT, OT2OT=@OT2OT";
	
			if (inKey != null)
			{
				mainFormat	+= " WHERE " + PrimaryKey.WhereClause;
			}

			q.Reset(mainFormat);

			if (inKey != null)
			{
				inKey.AddWhereParms(q);
			}

			q.AddInputParameter("@FK_Employees",mEmployee);
			q.AddInputParameter("@PayDay",mPayDay);
			q.AddInputParameter("@Annual",mAnnual);
			q.AddInputParameter("@RRate",mRRate);
			q.AddInputParameter("@RHours",mRHours);
			q.AddInputParameter("@RPay",mRPay);
			q.AddInputParameter("@OTHours",mOT1Hours);
			q.AddInputParameter("@OTRate",mOTRate);
			q.AddInputParameter("@OTPay",mOT1Pay);
			q.AddInputParameter("@OT2Hours",mOT2Hours);
			q.AddInputParameter("@OT2Rate",mOT2Rate);
			q.AddInputParameter("@OT2Pay",mOT2Pay);
			q.AddInputParameter("@EOTRate",mEOTRate);
			q.AddInputParameter("@HasError",mHasErrors);
			q.AddInputParameter("@Owed",mOwed);
			q.AddInputParameter("@OT1OT",mOT1OT);
			q.AddInputParameter("@OT2OT",mOT2OT);

			mLastEntry	= q.Run(inKey);
		}

		/// <summary>
		/// Opens a NonQuery for a single save and closes it afterwards. Recalc-DB instead passes
		/// one shared NonQuery to the other overload for every row.
		/// </summary>
		private void	DoSave(PrimaryKey inKey)
		{
			NonQuery	q	= new NonQuery(mConnMgr);

			DoSave(q,inKey);

			q.Close();
		}

		/// <summary>
		/// Runs on every keystroke, but queries the database only when the text is exactly 9
		/// characters. Zero or several matches leave mEmployee null and show a red message.
		/// </summary>
		private void t_EmpID_TextChanged(object sender, System.EventArgs e)
		{
			mEmployee	= null;

			if (t_EmpID.Text.Length != 9)
			{
				return;
			}

			string		lookFor	= "SELECT PK_Index, FirstName, LastName, MiddleName FROM employees WHERE EmployeeID=@EmployeeID";
			Query		lookQ	= new Query(mConnMgr,lookFor,"employees",false);

			lookQ.AddInputParameter("@EmployeeID",t_EmpID.Text);

			DataTable	lookTable	= lookQ.Run();

			lookQ.Close();

			if (lookTable.Rows.Count != 1)
			{
				l_Name.Text		= "No Employee Found";
				l_Name.ForeColor= Color.Red;
				return;
			}

			DataRow		row	= lookTable.Rows[0];
			
			mEmployee		= new PrimaryKey(row,PrimaryKey.EOwner.eUnknown);
			l_Name.Text		= string.Format("{0} {1} {2}",row["FirstName"],row["MiddleName"],row["LastName"]);
			l_Name.ForeColor= Color.Blue;

			t_RHours.Focus();
		}

		private void t_Date_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// A 4-character date checks Annual, but nothing here ever unchecks it.
		/// </summary>
		private void t_Date_Leave(object sender, System.EventArgs e)
		{
			if (t_Date.Text.Length==4)
			{
				c_Annual.Checked	= true;
			}
		}

		/// <summary>
		/// Clears only the result labels; the inputs stay as they are.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			ClearFields(false,false,true);
		}

		private void b_Stop_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// After confirmation, rewrites every stored row from its stored hours and pay. The row's
		/// key drives an UPDATE through DoSave. The form's shared fields, including mEmployee and
		/// mLastEntry, are left holding the last row processed.
		/// </summary>
		private void b_CalcDB_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show(this,"Are you sure that you want to recalculate the entire database?","Recalc-DB?", MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No)
			{
				return;
			}
				
			string		q	= "SELECT * FROM acct_otverifier";

			Query		query	= new Query(mConnMgr,q,"acct_otverifier",false);	
			DataTable	data	= query.Run();

			query.Close();

			NonQuery	nq	= new NonQuery(mConnMgr);

			decimal		totalUncorrectedOwned	= 0.0m;
			decimal		totalOwned				= 0.0m;

			foreach (DataRow row in data.Rows)
			{
				PrimaryKey	pk	= new PrimaryKey(row,PrimaryKey.EOwner.eUnknown);

				mEmployee	= new PrimaryKey(row,"FK_Employees",PrimaryKey.EOwner.eUnknown);
				mPayDay		= (DateTime)row["PayDay"];
				mAnnual		= Query.ExtractBool(row,"Annual",false);
				// Unboxing through float requires each column value to be a boxed Single; any
				// other type throws InvalidCastException.
				mRHours		= (decimal)(float)row["RHours"];
				mRPay		= (decimal)(float)row["RPay"];
				mOT1Hours	= (decimal)(float)row["OTHours"];
				mOT1Pay		= (decimal)(float)row["OTPay"];
				mOT2Hours	= (decimal)(float)row["OT2Hours"];
				mOT2Pay		= (decimal)(float)row["OT2Pay"];
				mHasErrors	= Query.ExtractBool(row,"HasError",false);

				// The stored rates and amounts are loaded here, but Calculate at the end of the
				// loop overwrites them and mHasErrors.
				mRRate		= (decimal)(float)row["RRate"];
				mOTRate		= (decimal)(float)row["OTRate"];
				mOT2Rate	= (decimal)(float)row["OT2Rate"];
				mEOTRate	= (decimal)(float)row["EOTRate"];
				mOwed		= (decimal)(float)row["Owed"];
				mOT1OT		= (decimal)(float)row["OT1OT"];
				mOT2OT		= (decimal)(float)row["OT2OT"];

				if (mHasErrors)
				{
					totalUncorrectedOwned	+= mOwed;
				}

				Calculate();

				DoSave(nq,pk);

				if (mHasErrors)
				{
					totalOwned	+= mOwed;
				}
			}

			nq.Close();
		}

		/// <summary>
		/// Deletes the row keyed by mLastEntry. mLastEntry keeps its value after the delete.
		/// </summary>
		private void b_DeleteLast_Click(object sender, System.EventArgs e)
		{
			if (mLastEntry == null)
			{
				return;
			}

			if (MessageBox.Show(this,"Are you sure that you want to delete the last entry?  This cannot be undone!","Delete?", MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No)
			{
				return;
			}
				
			string		q	= "DELETE FROM acct_otverifier WHERE " + PrimaryKey.WhereClause;

			NonQuery	nq	= new NonQuery(mConnMgr,q);

			mLastEntry.AddWhereParms(nq);

			nq.Run();

			nq.Close();
		}

		protected override void Dispose( bool disposing )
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

		/// <summary>
		/// b_Enter is the AcceptButton and b_Stop is the CancelButton, so the Enter key saves and
		/// Escape closes the form. Layout and text come from the form's resources.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OvertimeVerifier));
			this.label1 = new System.Windows.Forms.Label();
			this.t_EmpID = new System.Windows.Forms.TextBox();
			this.l_Name = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.t_RHours = new System.Windows.Forms.TextBox();
			this.t_RPay = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.t_OT1Pay = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.t_OT1Hours = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.t_OT2Pay = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.t_OT2Hours = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.c_Annual = new System.Windows.Forms.CheckBox();
			this.b_Enter = new System.Windows.Forms.Button();
			this.b_Stop = new System.Windows.Forms.Button();
			this.b_Verify = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.b_DeleteLast = new System.Windows.Forms.Button();
			this.l_ResName = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.l_Result = new System.Windows.Forms.Label();
			this.l_EOTRate = new System.Windows.Forms.Label();
			this.l_OTRate = new System.Windows.Forms.Label();
			this.l_RRate = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.t_Date = new System.Windows.Forms.TextBox();
			this.label14 = new System.Windows.Forms.Label();
			this.b_CalcDB = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_EmpID
			// 
			resources.ApplyResources(this.t_EmpID, "t_EmpID");
			this.t_EmpID.Name = "t_EmpID";
			this.t_EmpID.TextChanged += new System.EventHandler(this.t_EmpID_TextChanged);
			// 
			// l_Name
			// 
			resources.ApplyResources(this.l_Name, "l_Name");
			this.l_Name.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.l_Name.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.l_Name.Name = "l_Name";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// t_RHours
			// 
			resources.ApplyResources(this.t_RHours, "t_RHours");
			this.t_RHours.Name = "t_RHours";
			// 
			// t_RPay
			// 
			resources.ApplyResources(this.t_RPay, "t_RPay");
			this.t_RPay.Name = "t_RPay";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// t_OT1Pay
			// 
			resources.ApplyResources(this.t_OT1Pay, "t_OT1Pay");
			this.t_OT1Pay.Name = "t_OT1Pay";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// t_OT1Hours
			// 
			resources.ApplyResources(this.t_OT1Hours, "t_OT1Hours");
			this.t_OT1Hours.Name = "t_OT1Hours";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// t_OT2Pay
			// 
			resources.ApplyResources(this.t_OT2Pay, "t_OT2Pay");
			this.t_OT2Pay.Name = "t_OT2Pay";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// t_OT2Hours
			// 
			resources.ApplyResources(this.t_OT2Hours, "t_OT2Hours");
			this.t_OT2Hours.Name = "t_OT2Hours";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// c_Annual
			// 
			resources.ApplyResources(this.c_Annual, "c_Annual");
			this.c_Annual.Name = "c_Annual";
			this.c_Annual.UseVisualStyleBackColor = true;
			// 
			// b_Enter
			// 
			resources.ApplyResources(this.b_Enter, "b_Enter");
			this.b_Enter.Name = "b_Enter";
			this.b_Enter.UseVisualStyleBackColor = true;
			this.b_Enter.Click += new System.EventHandler(this.b_Enter_Click);
			// 
			// b_Stop
			// 
			resources.ApplyResources(this.b_Stop, "b_Stop");
			this.b_Stop.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Stop.Name = "b_Stop";
			this.b_Stop.UseVisualStyleBackColor = true;
			this.b_Stop.Click += new System.EventHandler(this.b_Stop_Click);
			// 
			// b_Verify
			// 
			resources.ApplyResources(this.b_Verify, "b_Verify");
			this.b_Verify.Name = "b_Verify";
			this.b_Verify.UseVisualStyleBackColor = true;
			this.b_Verify.Click += new System.EventHandler(this.b_Verify_Click);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.b_DeleteLast);
			this.groupBox1.Controls.Add(this.l_ResName);
			this.groupBox1.Controls.Add(this.button1);
			this.groupBox1.Controls.Add(this.l_Result);
			this.groupBox1.Controls.Add(this.l_EOTRate);
			this.groupBox1.Controls.Add(this.l_OTRate);
			this.groupBox1.Controls.Add(this.l_RRate);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// b_DeleteLast
			// 
			resources.ApplyResources(this.b_DeleteLast, "b_DeleteLast");
			this.b_DeleteLast.Name = "b_DeleteLast";
			this.b_DeleteLast.UseVisualStyleBackColor = true;
			this.b_DeleteLast.Click += new System.EventHandler(this.b_DeleteLast_Click);
			// 
			// l_ResName
			// 
			resources.ApplyResources(this.l_ResName, "l_ResName");
			this.l_ResName.Name = "l_ResName";
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// l_Result
			// 
			resources.ApplyResources(this.l_Result, "l_Result");
			this.l_Result.Name = "l_Result";
			// 
			// l_EOTRate
			// 
			resources.ApplyResources(this.l_EOTRate, "l_EOTRate");
			this.l_EOTRate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.l_EOTRate.Name = "l_EOTRate";
			// 
			// l_OTRate
			// 
			resources.ApplyResources(this.l_OTRate, "l_OTRate");
			this.l_OTRate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.l_OTRate.Name = "l_OTRate";
			// 
			// l_RRate
			// 
			resources.ApplyResources(this.l_RRate, "l_RRate");
			this.l_RRate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.l_RRate.Name = "l_RRate";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// t_Date
			// 
			resources.ApplyResources(this.t_Date, "t_Date");
			this.t_Date.Name = "t_Date";
			this.t_Date.TextChanged += new System.EventHandler(this.t_Date_TextChanged);
			this.t_Date.Leave += new System.EventHandler(this.t_Date_Leave);
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// b_CalcDB
			// 
			resources.ApplyResources(this.b_CalcDB, "b_CalcDB");
			this.b_CalcDB.Name = "b_CalcDB";
			this.b_CalcDB.UseVisualStyleBackColor = true;
			this.b_CalcDB.Click += new System.EventHandler(this.b_CalcDB_Click);
			// 
			// OvertimeVerifier
			// 
			this.AcceptButton = this.b_Enter;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Stop;
			this.ControlBox = false;
			this.Controls.Add(this.b_CalcDB);
			this.Controls.Add(this.t_Date);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.b_Verify);
			this.Controls.Add(this.b_Stop);
			this.Controls.Add(this.b_Enter);
			this.Controls.Add(this.c_Annual);
			this.Controls.Add(this.t_OT2Pay);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.t_OT2Hours);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.t_OT1Pay);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.t_OT1Hours);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.t_RPay);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.t_RHours);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.l_Name);
			this.Controls.Add(this.t_EmpID);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "OvertimeVerifier";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
