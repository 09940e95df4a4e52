/*
 * Loads billing charges from the database and turns each one into a list item whose columns and
 * status icon depend on a chosen view style. Charges come either in bulk for one invoice through
 * LoadChargesForInvoice, or one at a time through Load and Reload, and every path fills the fields
 * through Update, which ends by re-rendering the item. Clone produces a ChargeClone that reads
 * most values from its source charge and writes changes back to it, so one charge can be shown in
 * several lists at once with a different ViewStyle in each. The source keeps a list of its live
 * clones and refreshes them whenever it re-renders, until each clone is disposed. Detail is built
 * lazily with a second query that depends on what kind of record the charge references.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace HQ.Accounting
{	
	public class Charge : PKListItem
	{
		/// <summary>
		/// Runs one joined query for every non-voided charge linked through invoice_items to the
		/// given invoice, and builds one Charge per returned row, in order of OrderDate and then
		/// Comments. The WHERE test on invoices.PK_Index drops charges that have no invoice row,
		/// even though the join itself is a LEFT JOIN.
		/// </summary>
		public static async Task<List<Charge>> LoadChargesForInvoice (		ConnMgr inConnMgr,
																		PrimaryKey inInvoiceKey)
		{
			List<Charge> charges = new List<Charge>();

			// The testseries joins apply only when RefOwner equals @RefOwner, and the
			// sch_polygraph joins only when it equals @RefOwner1, so a row fills at most one of
			// the two sets of location and contract columns; Update later picks whichever set is
			// present. CLCount counts checklist rows for the charge.
			string query =  "SELECT charges.*, invoice_items.Status, invoices.PK_Index AS FK_Invoices, invoices.Number, invoices.InvoiceDate," +
							"payments.Type, payments.Amount, DatePaid, IsCopay, payments.PK_Index AS FK_Payments, charges.FK_Divisions," +
							"sites.Name AS Location, sites.PK_Index AS LocationKey, poly_auths.FK_Contracts, charges.FK_Clients," +
							"SchSites.Name AS SchLocation, SchSites.PK_Index AS SchLocationKey, SchPolyAuths.FK_Contracts AS SchFK_Contracts," +
							"charges.FK_Clients, users.FullName AS ExaminerName," +
							"(SELECT COUNT(*) FROM checklist WHERE FK_Item=charges.PK_Index AND FO_Item=@ChargeOwner) AS CLCount " +
							"FROM charges " +
							"LEFT JOIN invoice_items ON invoice_items.FK_Charges=charges.PK_Index " +
							"LEFT JOIN invoices ON invoice_items.FK_Invoices=invoices.PK_Index " +
							"LEFT JOIN payments ON payments.FK_Charges=charges.PK_Index " +
							"LEFT JOIN testseries ON charges.Reference=testseries.PK_Index and charges.RefOwner=@RefOwner " +
							"LEFT JOIN sites ON testseries.Location=sites.PK_Index " +
							"LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index " +
							"LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index " +
							"LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index " +
							"LEFT JOIN sch_polygraph ON charges.Reference=sch_polygraph.PK_Index and charges.RefOwner=@RefOwner1 " +
							"LEFT JOIN sites AS SchSites ON sch_polygraph.Location=SchSites.PK_Index " +
							"LEFT JOIN poly_auths AS SchPolyAuths ON sch_polygraph.FK_PolyAuths=SchPolyAuths.PK_Index " +
							"WHERE invoices.PK_Index=@InvoiceKey " +
							"  AND charges.Voided=@Voided " +
							"ORDER BY charges.OrderDate, charges.Comments";

			Query q =	new Query(	inConnMgr,
									query,
									"charges",
									false);
			q.AddInputParameter("@InvoiceKey", inInvoiceKey);
			// These owner codes must match the ones Reload passes, because Update reads the same
			// columns from both queries.
			q.AddInputParameter("@ChargeOwner", 201);
			q.AddInputParameter("@RefOwner", 8);
			q.AddInputParameter("@RefOwner1", 24);
			q.AddInputParameter("@Voided", false);
			// The query runs asynchronously here, whereas Reload and the detail builders use the
			// blocking Run.
			DataTable table = await q.RunAsync();
			q.Close();
			foreach (DataRow row in table.Rows)
			{
				Charge charge = new Charge(	inConnMgr,
											row);
				charges.Add(charge);
			}
			return charges;
		}

		/// <summary>
		/// Tested as a bit flag in UpdateItems, so eUnbillable counts as set whenever its bit is
		/// present alongside any other bits.
		/// </summary>
		public enum EOptions
		{
			eNone = 0,
			eUnbillable = 1
		
		}
		/// <summary>
		/// Used only by the detail queries and by Reload; the parameterless constructor leaves it
		/// null.
		/// </summary>
		protected ConnMgr				mConnMgr;
		public virtual EOptions			Options
										{
											get;
											set;
										}													
		public virtual bool				Voided
										{
											get;
											set;
										}										
		public virtual bool				Paid
										{
											get;
											set;
										}
		public virtual bool				HasCopay
										{
											get;
											set;
										}						
		public virtual PrimaryKey.EOwner
										ReferenceOwner
										{
											get;
											set;
										}
		public virtual PrimaryKey		ReferenceKey
										{
											get;
											set;
										}
		public virtual PrimaryKey		Division
										{
											get;
											set;
										}
		public virtual PrimaryKey		ClientKey
										{
											get;
											set;
										}
		public virtual PrimaryKey		ContractKey
										{
											get;
											set;
										}																				
		public virtual DateTime			ChargeDate
										{
											get;
											set;
										}
		public virtual decimal?			Amount
										{
											get;
											set;
										}
		public virtual Badges.EChargeType
										ChargeType
										{
											get;
											set;
										}
		public virtual string			InvoiceNum
										{
											get;
											set;
										}
		public virtual PrimaryKey		InvoiceKey
										{
											get;
											set;
										}
		public virtual Invoice Invoice { get; set; }
		public virtual string			Comments
										{
											get;
											set;
										}		
		public virtual string			Comments2
										{
											get;
											set;
										}
		public virtual string			Examiner
										{
											get;
											set;
										}					
		public virtual PrimaryKey		PaymentKey
										{
											get;
											set;
										}
		public virtual PrimaryKey		EmployeeKey
										{
											get;
											set;
										}	
		public virtual string			Location
										{
											get;
											set;
										}
		public virtual int				CLCount
										{
											get;
											set;
										}

		public enum EViewStyle
		{
			MainList,
			InvoiceList,
			CheckedInvoiceList,
			NewInvoiceList
		}
		/// <summary>
		/// Chooses which column layout UpdateItems writes; each clone keeps its own value, which is
		/// how one charge can appear in several differently shaped lists.
		/// </summary>
		private EViewStyle mViewStyle;
		public EViewStyle ViewStyle
		{
			get
			{
				return this.mViewStyle;
			}
			// Setting a style re-renders straight away, so the columns always match the current
			// layout.
			set
			{
				this.mViewStyle = value;
				this.UpdateItems();
			}
		}

		public Charge() : base("")
		{
		}
		/// <summary>
		/// Update runs before mConnMgr is stored; this is fine only because Update and UpdateItems
		/// do not query the database.
		/// </summary>
		public Charge (ConnMgr inConnMgr, DataRow inRow) : base (inRow)
		{
			Update(inRow);
			mConnMgr = inConnMgr;
		}
		/// <summary>
		/// Sets just the key and connection; callers must fill the fields afterwards, as Load does
		/// through Reload and Clone does through its initializer.
		/// </summary>
		private Charge (ConnMgr inConnMgr, PrimaryKey inKey) : base (inKey)
		{
			mConnMgr = inConnMgr;
		}
		/// <summary>
		/// A plain charge is its own source; ChargeClone overrides this to return the charge it was
		/// made from.
		/// </summary>
		public virtual Charge Original
		{
			get
			{
				return this;
			}
		}
		protected List<ChargeClone> Clones { get; set; }
		/// <summary>
		/// The constructor registers the clone with this charge before the initializer runs, so
		/// each assignment below goes through the clone's setters and also writes the same value
		/// back to this charge. mDetail is copied directly because Detail has no setter. The final
		/// UpdateItems renders the clone and then this charge, which in turn refreshes every
		/// registered clone.
		/// </summary>
		public override object Clone()
		{
			ChargeClone c =	new ChargeClone(	mConnMgr,
												this)
								{
								mDetail = mDetail,
								Voided = this.Voided,
								Options = this.Options,
								Paid = this.Paid,
								Amount = this.Amount,
								ReferenceOwner = this.ReferenceOwner,
								ReferenceKey = this.ReferenceKey,
								Division = this.Division,
								ClientKey = this.ClientKey,
								ContractKey = this.ContractKey,
								ChargeDate = this.ChargeDate,
								ChargeType = this.ChargeType,
								InvoiceKey = this.InvoiceKey,
								Invoice = this.Invoice,
								Comments = this.Comments,
								Comments2 = this.Comments2,
								Examiner = this.Examiner,
								PaymentKey = this.PaymentKey,
								EmployeeKey = this.EmployeeKey,
								Location = this.Location,
								CLCount = this.CLCount};
			c.UpdateItems();
			return c;
		}
		/// <summary>
		/// Most getters read from the source charge and every setter writes to both objects, so the
		/// clone and its source stay in step whichever one is edited. InvoiceNum, InvoiceKey and
		/// Invoice are the exception: they read the clone's own stored value.
		/// </summary>
		protected class ChargeClone : Charge, IDisposable
		{
			private Charge mOriginal;
			public override Charge Original
			{
				get
				{
					return this.mOriginal;
				}
			}
			/// <summary>
			/// Uses the private key constructor, which a nested type can reach, and creates the
			/// source's clone list on first use.
			/// </summary>
			public ChargeClone (ConnMgr inConnMgr, Charge inOriginal)  : base (	inConnMgr,
																				inOriginal.Key)
			{
				mOriginal = inOriginal;
				if (mOriginal.Clones == null)
					mOriginal.Clones = new List<ChargeClone>();
				mOriginal.Clones.Add(this);
			}
			public override EOptions Options
			{
				get
				{
					return mOriginal.Options;
				}
				set
				{
					base.Options = value;
					this.Original.Options = value;
				}
			}
			public override bool Voided
			{
				get
				{
					return mOriginal.Voided;
				}
				set
				{
					base.Voided = value;
					this.Original.Voided = value;
				}
			}									
			public override bool Paid
			{
				get
				{
					return mOriginal.Paid;
				}
				set
				{
					base.Paid = value;
					this.Original.Paid = value;
				}
			}
			public override PrimaryKey.EOwner
										ReferenceOwner
										{
											get
											{
												return this.mOriginal.ReferenceOwner;
											}
											set
											{
												base.ReferenceOwner = value;
												this.Original.ReferenceOwner = value;
											}
										}
			public override PrimaryKey ReferenceKey
										{
											get
											{
												return this.mOriginal.ReferenceKey;
											}
											set
											{
												base.ReferenceKey = value;
												this.Original.ReferenceKey = value;
											}
										}			
		public override DateTime		ChargeDate
										{
											get
											{
												return this.mOriginal.ChargeDate;
											}
											set
											{
												base.ChargeDate = value;
												this.Original.ChargeDate = value;
											}
										}
		public override decimal?			Amount
										{
											get
											{
												return this.mOriginal.Amount;
											}
											set
											{
												base.Amount = value;
												this.Original.Amount = value;
											}
										}
		public override Badges.EChargeType
										ChargeType
										{
											get
											{
												return this.mOriginal.ChargeType;
											}
											set
											{
												base.ChargeType = value;
												this.Original.ChargeType = value;
											}
										}
		public override string			InvoiceNum
										{
											get
											{
												// Reads the clone's own value rather than the
												// source's, so a value set directly on the source
												// after cloning does not show up here.
												return base.InvoiceNum;
											}
											set
											{
												base.InvoiceNum = value;
												this.Original.InvoiceNum = value;
											}
										}
		public override PrimaryKey		InvoiceKey
										{
											get
											{
												return base.InvoiceKey;
											}
											set
											{
												base.InvoiceKey = value;
												this.Original.InvoiceKey = value;
											}
										}
		public override Invoice			Invoice
										{
											get
											{
												return base.Invoice;
											}
											set
											{
												base.Invoice = value;
												this.Original.Invoice = value;
											}
										}
		public override string			Comments
										{
											get
											{
												return this.mOriginal.Comments;
											}
											set
											{
												base.Comments = value;
												this.Original.Comments = value;
											}
										}		
		public override string			Comments2
										{
											get
											{
												return this.mOriginal.Comments2;
											}
											set
											{
												base.Comments2 = value;
												this.Original.Comments2 = value;
											}
										}					
		public override PrimaryKey		PaymentKey
										{
											get
											{
												return this.mOriginal.PaymentKey;
											}
											set
											{
												base.PaymentKey = value;
												this.Original.PaymentKey = value;
											}
										}
		public override PrimaryKey		EmployeeKey
										{
											get
											{
												return this.mOriginal.EmployeeKey;
											}
											set
											{
												base.EmployeeKey = value;
												this.Original.EmployeeKey = value;
											}
										}
		/// <summary>
		/// Always shows the source's detail, so any mDetail held by the clone itself is never read
		/// through this property.
		/// </summary>
		public override string Detail
		{
			get { return mOriginal.Detail; }
		}

		/// <summary>
		/// Renders this clone, then asks the source to render, which also refreshes every clone
		/// including this one.
		/// </summary>
		public override void UpdateItems()
		{
			this.UpdateItemsForClone();
			this.Original.UpdateItems();
		}
		/// <summary>
		/// Calls the base renderer directly; if the source's refresh loop called the overridden
		/// UpdateItems instead, each clone would ask the source to render again and the calls would
		/// recurse without end.
		/// </summary>
		public	void UpdateItemsForClone()
		{
			base.UpdateItems();
		}
			
		/// <summary>
		/// Unregisters the clone so the source stops refreshing it; a clone that is never disposed
		/// stays in the source's list and keeps being re-rendered.
		/// </summary>
		public void Dispose()
		{
			if (this.mOriginal != null && this.mOriginal.Clones != null)
				this.mOriginal.Clones.Remove(this);
		}
	}
		/// <summary>
		/// If the key does not match exactly one row, the charge comes back with default field
		/// values and no error is raised.
		/// </summary>
		public static Charge Load (ConnMgr inConnMgr, PrimaryKey inKey)
		{
			Charge charge = new Charge(inConnMgr, inKey);
			charge.Reload();
			return charge;
		}
		/// <summary>
		/// Uses the same columns and owner codes as LoadChargesForInvoice but selects by this
		/// charge's key and does not filter out voided charges. WhereClauseForTable and
		/// AddWhereParms must be used as a pair so that the clause and its parameters agree. If
		/// zero rows or more than one row come back, the current values are kept unchanged.
		/// </summary>
		public void Reload()
		{
			string query =	"SELECT charges.*, invoice_items.Status, invoices.PK_Index AS FK_Invoices, invoices.Number, invoices.InvoiceDate," +
							"payments.Type, payments.Amount, DatePaid, IsCopay, payments.PK_Index AS FK_Payments, charges.FK_Divisions," +
							"sites.Name AS Location, sites.PK_Index AS LocationKey, poly_auths.FK_Contracts, charges.FK_Clients," +
							"SchSites.Name AS SchLocation, SchSites.PK_Index AS SchLocationKey, SchPolyAuths.FK_Contracts AS SchFK_Contracts," +
							"users.FullName AS ExaminerName," +
							"(SELECT COUNT(*) FROM checklist WHERE FK_Item=charges.PK_Index AND FO_Item=@ChargeOwner) AS CLCount " +
							"FROM charges " +
							"LEFT JOIN invoice_items ON invoice_items.FK_Charges=charges.PK_Index " +
							"LEFT JOIN invoices ON invoice_items.FK_Invoices=invoices.PK_Index " +
							"LEFT JOIN payments ON payments.FK_Charges=charges.PK_Index " +
							"LEFT JOIN testseries ON charges.Reference=testseries.PK_Index and charges.RefOwner=@RefOwner " +
							"LEFT JOIN sites ON testseries.Location=sites.PK_Index " +
							"LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index " +
							"LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index " +
							"LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index " +
							"LEFT JOIN sch_polygraph ON charges.Reference=sch_polygraph.PK_Index and charges.RefOwner=@RefOwner1 " +
							"LEFT JOIN sites AS SchSites ON sch_polygraph.Location=SchSites.PK_Index " +
							"LEFT JOIN poly_auths AS SchPolyAuths ON sch_polygraph.FK_PolyAuths=SchPolyAuths.PK_Index " +
							"WHERE " + PrimaryKey.WhereClauseForTable("charges");
			Query q =	new Query(	mConnMgr,
									query,
									"charges",
									false);
			this.Key.AddWhereParms(q);
			q.AddInputParameter("@ChargeOwner", 201);
			q.AddInputParameter("@RefOwner", 8);
			q.AddInputParameter("@RefOwner1", 24);
			DataTable table = q.Run();
			q.Close();
			if(table.Rows.Count != 1)
				return;
			this.Update(table.Rows[0]);
		}
		/// <summary>
		/// Nullable columns are assigned only when present, so on a reload a field whose column is
		/// now null keeps its earlier value. The exceptions are InvoiceNum and Examiner, which are
		/// reset to empty text.
		/// </summary>
		public void Update (DataRow inRow)
		{			
			if (!inRow.IsNull("Reference"))
			{
				this.ReferenceOwner = (PrimaryKey.EOwner)((int)inRow["RefOwner"]);
				this.ReferenceKey = new PrimaryKey(	inRow,
													"Reference");
			}
			// Options, Voided, OrderDate, ChargeType and CLCount are read without null checks, so
			// a row missing any of them makes this method throw.
			this.Options = (EOptions)((int)inRow["Options"]);						
			this.Voided = Query.ExtractBool(	inRow,
												"Voided",
												false);
			this.HasCopay = Query.ExtractBool(	inRow,
												"IsCopay",
												false);
			// A copay payment keeps the charge from counting as paid. For example, Paid true with
			// IsCopay true gives Paid false, and UpdateItems then shows the copay status if
			// nothing above it in the order applies.
			this.Paid = Query.ExtractBool(	inRow,
											"Paid",
											false) && !HasCopay;
			this.ChargeDate = (DateTime)(inRow["OrderDate"]);
			// The column value is unboxed as long before narrowing to the enum, so the cast only
			// works if the provider returns a 64-bit integer; a 32-bit value would throw.
			this.ChargeType = (Badges.EChargeType)((int)(long)(inRow["ChargeType"]));
			if (!inRow.IsNull("ChargeAmount"))
				this.Amount = (decimal)inRow["ChargeAmount"];
			if (!inRow.IsNull("FK_Invoices"))
				this.InvoiceKey = new PrimaryKey(	inRow,
													"FK_Invoices");
			if (!inRow.IsNull("FK_Payments"))
				this.PaymentKey = new PrimaryKey(	inRow,
													"FK_Payments");
			if (!inRow.IsNull("FK_Clients"))
				this.ClientKey = new PrimaryKey(	inRow,
													"FK_Clients");
			// The contract comes from the test series authorization when there is one, and
			// otherwise from the scheduled authorization; this matches how the query joins only
			// one of the two sets.
			if (!inRow.IsNull("FK_Contracts"))
			{
				this.ContractKey = new PrimaryKey(	inRow,
													"FK_Contracts");
			}
			else if (!inRow.IsNull("SchFK_Contracts"))
			{
				this.ContractKey = new PrimaryKey(inRow,
													"SchFK_Contracts");
			}
			this.Comments = inRow["Comments"] as string;
			this.Comments2 = inRow["Comments2"] as string;
			// Falls back to the scheduled site name when there is no test series site; if both are
			// missing, Location is null.
			this.Location = inRow.IsNull("Location") ? inRow["SchLocation"] as string : inRow["Location"] as string;
			// COUNT(*) arrives as a 64-bit value, so it is unboxed as long before narrowing to
			// int.
			this.CLCount = (int)(long)inRow["CLCount"];
			if(inRow.IsNull("FK_Divisions") == false)
				this.Division = new PrimaryKey(inRow, "FK_Divisions");
			
			this.InvoiceNum = "";
			if(inRow.IsNull("Number")==false)
				this.InvoiceNum = inRow["Number"] as string;

			this.Examiner = (inRow.IsNull("ExaminerName") ? "" : inRow["ExaminerName"] as string);
			
			this.UpdateItems();
				
		}
		/// <summary>
		/// Status is chosen by the first case that holds, in this order: voided, paid, unbillable,
		/// linked Invoice object status, invoice key alone, copay. For example, a charge that is
		/// both voided and paid shows the voided text with image 3.
		/// </summary>
		public override void UpdateItems()
		{
			this.ImageIndex = -1;

			string status = "";
			if(Voided)
			{
				status = AccountingLocalization.s_Voided;
				this.ImageIndex = 3;
			}
			else if(Paid)
			{
				status = AccountingLocalization.s_Paid;
				this.ImageIndex = 0;
			}
			else if ((Options & EOptions.eUnbillable) != EOptions.eNone)
			{
				status = AccountingLocalization.s_Unbillable;
				this.ImageIndex = 3;
			}
			else if (this.Invoice != null)
			{
				if (this.Invoice.Status == Invoice.EStatus.Ready)
				{
					status = AccountingLocalization.s_Ready;
					this.ImageIndex = 4;
				}
				else if ((int)this.Invoice.Status >= 30)
				{
					status = AccountingLocalization.s_PendingPayment;
					this.ImageIndex = 2;
				}
				else
				{
					status = AccountingLocalization.s_Invoiced;
					this.ImageIndex = 1;
				}
			}
			else if (this.InvoiceKey != null)
			{
				status = AccountingLocalization.s_Invoiced;
				this.ImageIndex = 1;
			}
			else if(this.HasCopay)
			{
				status = AccountingLocalization.s_Copay;
				this.ImageIndex = 0;
			}

			// Any checklist entry replaces the status image with 5 but keeps the status text, so
			// the list still shows why the charge is in that state.
			if (this.CLCount > 0)
			{
				this.ImageIndex = 5;
			}

			// The leading empty column in three of the layouts reserves the first cell, while
			// InvoiceList has no such cell and starts with the date. Each layout sets a different
			// number of cells: MainList 9, NewInvoiceList 6, InvoiceList 5 and CheckedInvoiceList
			// 6. A null Amount formats as an empty cell, and a non-null one uses the current
			// culture's currency format with two decimals.
			switch (mViewStyle)
			{
				case EViewStyle.MainList:
					{
						string[] columns = new string[9]{
																"",
																this.ChargeDate.ToShortDateString(),
																Badges.Charge(this.ChargeType),
																this.Comments,
																this.InvoiceNum,
																status,
																this.Comments2,
																(this.Location == null ? "" : this.Location),
																this.Examiner
															};
						this.SetItems(columns);
					}
				break;

				case EViewStyle.NewInvoiceList:
					{
						string[] columns = new string[6]	{
																				"",
																				this.ChargeDate.ToShortDateString(),
																				Badges.Charge(this.ChargeType),
																				this.Comments,
																				status,
																				$"{this.Amount:C2}"
																			};
						this.SetItems(columns);
					}
					break;
				case EViewStyle.InvoiceList:
					{
						string[] columns = new string[5]	{
																				this.ChargeDate.ToShortDateString(),
																				Badges.Charge(this.ChargeType),
																				this.Comments,
																				$"{this.Amount:C2}",
																				(this.Paid ? AccountingLocalization.s_Yes : AccountingLocalization.s_No)
																			};
						this.SetItems(columns);
					}
					break;
				case EViewStyle.CheckedInvoiceList:
					{
						string[] columns = new string[6]	{
																				"",
																				this.ChargeDate.ToShortDateString(),
																				Badges.Charge(this.ChargeType),
																				this.Comments,
																				$"{this.Amount:C2}",
																				(this.Paid ? AccountingLocalization.s_Yes : AccountingLocalization.s_No)
																			};
						this.SetItems(columns);
					}
					break;
			}
			// Called on a plain charge, this refreshes every registered clone in its own view
			// style. Clones reach this loop through UpdateItemsForClone, and their own Clones list
			// is null unless they were cloned themselves.
			if (this.Clones != null)
			{
				foreach (ChargeClone clone in this.Clones)
					clone.UpdateItemsForClone();
			}
		}
		private string		mDetail;
		/// <summary>
		/// Built once on first read and cached, error text included, so later changes to the
		/// reference do not rebuild it. Building it runs a blocking query and, as a side effect,
		/// sets EmployeeKey.
		/// </summary>
		public virtual string Detail
		{
			get
			{
				if (mDetail != null)
					return mDetail;
				try
				{
					if(this.ReferenceOwner == PrimaryKey.EOwner.eTestSeries)
					{
						BuildTestSeriesDetail(mConnMgr);
					}
					else if(this.ReferenceOwner == PrimaryKey.EOwner.eBadge)
					{
						BuildBadgeDetail(mConnMgr);
					}
					else
					{
						mDetail = "";
					}
				}
				catch(Exception e)
				{
					HQ.App.Logger.gLogger.Error(e, $"Could not set charge detail {Key}");
					mDetail = AccountingLocalization.s_Error;
				}
				return mDetail;
			}
		}
		/// <summary>
		/// All the joins are inner except the examiner ones, so a test series with no top-level
		/// result, employee, authorization or contract gives no row, and a series with two
		/// top-level results gives two rows. Either way the count is not exactly one and the detail
		/// becomes the error text.
		/// </summary>
		private void BuildTestSeriesDetail (ConnMgr inConnMgr)
		{	
			string query =	"SELECT testtypes.Name, testresults.TestDate, users.FullName, contracts.Number," + 
							"testseries.FK_Employees, employees.FirstName, employees.MiddleName, employees.LastName " +
							"FROM testseries " +
							"INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index " +
							"INNER JOIN testresults ON testseries.PK_Index=testresults.FK_TestSeries AND testresults.ParentTest IS NULL " +
							"INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index "+
							"LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index " +
							"LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index " +
							"INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index " +
							"INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
							"WHERE " + PrimaryKey.WhereClauseForTable("testseries");
			Query q =	new Query(	inConnMgr,
									query,
									"testseries",
									false);
			this.ReferenceKey.AddWhereParms(q);
			DataTable table = q.Run();
			q.Close();
			if(table.Rows.Count != 1)
			{
				mDetail = AccountingLocalization.s_Error;
				return;
			}
			else
			{
				DataRow row = table.Rows[0];
				this.EmployeeKey = new PrimaryKey(row, "FK_Employees");
				string typeName = row["Name"] as string;
				DateTime testDate = (DateTime)row["TestDate"];
				string firstName = row["FirstName"] as string;
				string lastName = row["LastName"] as string;
				string middleName = row["MiddleName"] as string;
				string examiner = row["FullName"] as string;
				string contract = row["Number"] as string;			
				// Produces five lines separated by CRLF: the test type name, then tab-separated
				// label and value pairs for test date, examinee (last name, then first and
				// middle), examiner, and contract number.
				mDetail =	$"{typeName}\r\nTestDate:\t{testDate.ToShortDateString()}\r\nExaminee:\t{lastName}, {firstName} {middleName}\r\nExaminer:\t{examiner}\r\nContract:\t{contract}";
			}
		
		}	
		/// <summary>
		/// Every join here is inner, including the examiner joins, so a badge whose test series has
		/// no examiner gives no row even though the examiner name is never shown. The contract
		/// comes from the badge's client authorization rather than the test series.
		/// </summary>
		private void BuildBadgeDetail (ConnMgr inConnMgr)
		{
			string query =	"SELECT badgetypes.Descr, testresults.TestDate, users.FullName, contracts.Number," +
							"testseries.FK_Employees, employees.FirstName, employees.MiddleName, employees.LastName,badges.BadgeNum " +
							"FROM badges " +
							"INNER JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index " +
							"INNER JOIN testseries ON testseries.PK_Index=badges.FK_Tests "+ 
							"INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index " +
							"INNER JOIN testresults ON testseries.PK_Index=testresults.FK_TestSeries AND testresults.ParentTest IS NULL " +
							"INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index "+
							"INNER JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index " +
							"INNER JOIN users ON testexaminers.FK_Users=users.PK_Index " +
							"INNER JOIN badge_clientauth ON badges.FK_ClientAuth=badge_clientauth.PK_Index " +
							"INNER JOIN contracts ON badge_clientauth.FK_Contracts=contracts.PK_Index " +
							"WHERE " + PrimaryKey.WhereClauseForTable("badges");
			Query q =	new Query(	inConnMgr,
									query,
									"badges",
									false);
			this.ReferenceKey.AddWhereParms(q);
			DataTable table = q.Run();
			q.Close();
			if(table.Rows.Count != 1)
			{
				mDetail = "Error";
				return;
			}
			else
			{
				DataRow row = table.Rows[0];
				this.EmployeeKey = new PrimaryKey(row, "FK_Employees");
				string typeName = row["Descr"] as string;
				DateTime testDate = (DateTime)row["TestDate"];
				string firstName = row["FirstName"] as string;
				string lastName = row["LastName"] as string;
				string middleName = row["MiddleName"] as string;
				string badgeNum = row["BadgeNum"] as string;
				string contract = row["Number"] as string;			
				// Same five-line CRLF layout as the test series detail, but it uses localized
				// labels and shows the badge number where that layout shows the examiner.
				mDetail =	$"{typeName}\r\n{AccountingLocalization.s_TestDate}:\t{testDate.ToShortDateString()}\r\n{AccountingLocalization.s_Examinee}:\t{lastName}, {firstName} {middleName}\r\n{AccountingLocalization.s_Badge}:\t{badgeNum}\r\n{AccountingLocalization.s_Contract}:\t{contract}";
			}
		
		}
	}
}
