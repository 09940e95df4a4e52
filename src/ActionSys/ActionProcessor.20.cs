/*
 * Runs scheduled compliance jobs: per-division license and skill expiration reports, resizing
 * employee photos and adding their thumbnails, HUBZone address checks, and a hand-off to the SDN
 * update. Each report method gets divisions from GetDivisions and queries their employees. It
 * loads each employee's license or skill rows into EmpLicense records and sorts each record by its
 * expiration date against windows measured from today. Matches become rows in TriggerResult
 * sections, and an email notification event may also be recorded. Long loops report progress
 * through the IUserInterface task calls and stop early once mStop is set. Query and NonQuery
 * objects are created once, Reset with their SQL before each reuse, and closed at the end.
 */
using HQ.Badging;
using HQ.CriteriaSys;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using static HQ.ActionSys.ActionProcessor;

namespace HQ.ActionSys
{
	public partial class ActionProcessor : IDisposable
	{
		/// <summary>
		/// Returns one TriggerResult per division, at the same index as in GetDivisions' output,
		/// with Expired, Expiring and Auto-Updated sections. Every division gets a result, even one
		/// that has no employees. inNotifyEmployee controls whether an email event is recorded for
		/// each expired or expiring license.
		/// </summary>
		protected TriggerResult[] ProcessLicenseChecks( IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger, bool inNotifyEmployee )
		{
			ui.ShowMessage( "Checking Licenses" );

			//Loads up all the license types so we know which ones are set to notify
			var types = LoadLicenseTypes();

			//Setup the dates we turn into a warning
			var today = DateTime.Today;
			// The default window is 90 days ahead. A missing setting keeps the default, and the
			// empty catch also keeps it when the value won't parse.
			int notifyDays = 90;			//Set the default
			try
			{
				string setting = mConnMgr.GetServerValue( "LicenseCheck_Expiring", null );
				if ( setting != null )
					notifyDays = int.Parse( setting );
			}
			catch { }
			//Expired = Today + notifyDays
			DateTime expired = today.AddDays( notifyDays );
			// notifyDays is reused for each setting, so it is reset to the next default first.
			// Otherwise a missing or bad setting would inherit the previous window.
			notifyDays = 30;
			try
			{
				string setting = mConnMgr.GetServerValue( "LicenseCheck_ExpiringSoon", null );
				if ( setting != null )
					notifyDays = int.Parse( setting );
			}
			catch { }
			//ExpiredSoon = Today + notifyDays
			DateTime expiredSoon = today.AddDays( notifyDays );
			// This window counts backwards. With the default of 60, a license that expired more
			// than 60 days ago is neither reported nor notified.
			notifyDays = 60;
			try
			{
				string setting = mConnMgr.GetServerValue( "LicenseCheck_Ignore", null );
				if ( setting != null )
					notifyDays = int.Parse( setting );
			}
			catch { }
			//NotifyFloor = Today - notifyDays
			DateTime notifyFloor = today.AddDays( -1 * notifyDays );

			// DISTINCT is needed because the left join to altdivisions can return an employee once
			// per alternate division. Employees match through their primary division or any
			// alternate one. Only statuses numerically below the deleted status are kept.
			string qry = "SELECT DISTINCT employees.PK_Index,EmployeeID,SSN,LastName,FirstName,HireDate FROM employees " + 
							" LEFT JOIN altdivisions ON altdivisions.FK_Employees=employees.PK_Index " +
							" WHERE Status<@Status AND (Classification=@Employee OR Classification=@Applicant) " + 
							"   AND (employees.FK_Divisions=@FK_Divisions OR altdivisions.FK_Divisions=@FK_Divisions) ORDER BY LastName";
			Query q1 = new Query( mConnMgr, qry, "employees" );

			// Runs once per employee and returns the key fields, expiry, type and validity of each
			// license.
			string qry2 = "SELECT " + HQ.PrimaryKey.KeyFields + ",Exp,FK_LicenseTypes,Valid FROM licenses WHERE FK_Employees=@FK_Employees";
			Query q2 = new Query( mConnMgr, qry2, "licenses" );

			NonQuery nq1 = new NonQuery( mConnMgr );
			NonQuery nq2 = new NonQuery( mConnMgr );

			// Only license manager history added in the last 90 days is shown in the License Mgr
			// column.
			DateTime lm90date = System.DateTime.Today.AddDays( -90 );
			string lmqry = "SELECT Status, PSB50, DateAdded FROM lm_emps WHERE FK_Employees=@FK_Employees AND FK_LicenseTypes=@FK_LicenseTypes AND DateAdded>=@DateAdded";
			Query lm = new Query( mConnMgr, lmqry, "lm_emps" );

			string [] divNames;
			var divs = GetDivisions( out divNames );
			TriggerResult [] results = new TriggerResult[divs.Length];

			for ( int i = 0; i < divs.Length; i++ )
			{
				if ( mStop )
					break;

				var divKey = divs[i];
				TriggerResult result = results[i] = new TriggerResult();
				result.Columns = new string[] { "Employee", "Expiration", "Type", "License Mgr", "Action" };
				result.Division = divKey;
				result.EventName = "License Check Report for " + divNames[i];
				result.EventDetails = "This report includes license information for " + divNames[i];
				result.Sections = new List<TriggerResultSection>( divs.Length );

				var res = new TriggerResultSection();
				result.Sections.Add( res );
				res.Columns = result.Columns;
				res.SectionName = "Expired Licenses";
				res.SectionDetails = "This section details licenses that have already expired.";
				res.Rows = new List<TriggerResultRow>();

				var res2 = new TriggerResultSection();
				result.Sections.Add( res2 );
				res2.Columns = result.Columns;
				res2.SectionName = "Expiring Licenses";
				res2.SectionDetails = "This section details licenses that are about to expire.";
				res2.Rows = new List<TriggerResultRow>();

				var res3 = new TriggerResultSection();
				result.Sections.Add( res3 );
				// The auto-updated section has its own column set, unlike the two expiry sections,
				// which share result.Columns.
				res3.Columns = new string[] { "Employee", "Condition", "License Type", "Details", "Actions" };
				res3.SectionName = "Auto-Updated Licenses";
				res3.SectionDetails = "This section details licenses that have been updated.";
				res3.Rows = new List<TriggerResultRow>();

				// The same Query object is reused for every division, so it is reset with its SQL
				// before the parameters are added again.
				q1.Reset( qry );
				q1.AddInputParameter( "@Status", (int)Employee.EStatus.eDeleted );
				q1.AddInputParameter( "@Employee", (int)Employee.EClassification.eEmployee );
				q1.AddInputParameter( "@Applicant", (int)Employee.EClassification.eApplicant );
				q1.AddInputParameter( "@FK_Divisions", divKey );
				DataTable tbl = q1.Run();
				// Skipping here leaves this division's result in place with three empty sections.
				if ( tbl.Rows.Count == 0 )
					continue;

				ui.StartTask( "Checking Licenses for " + divNames[i] );
				int rowNum = 0;
				//Get the division's Company ID
				string qry2a = "SELECT PSBLicense FROM divisions WHERE " + HQ.PrimaryKey.WhereClause;
				Query q1a = new Query( mConnMgr, qry2a, "divisions" );
				divKey.AddWhereParms( q1a );
				DataTable tbla = q1a.Run();
				q1a.Close();
				mCompanyID = tbla.Rows[0]["PSBLicense"] as string;
				// A null or DBNull PSBLicense skips every employee in the division, because the
				// as-cast turns DBNull into null.
				if ( mCompanyID != null )
				{
					logger.Debug( "Company License " + mCompanyID );
					foreach ( DataRow row in tbl.Rows )
					{
						if ( mStop )
							break;

						// Progress is reported before each row is processed. With 4 employees the
						// values are 0, 0.25, 0.5 and 0.75.
						ui.UpdateTask( (double)rowNum++ / (double)tbl.Rows.Count );

						PrimaryKey empKey = new PrimaryKey( row, PrimaryKey.EOwner.eUnknown );
						string ssn = SSNFilter.Format( row["SSN"] as string );
						// The employee text is HTML-encoded because report fields are HTML: other
						// fields in this method hold <b> and <BR /> markup.
						string emp = WebUtility.HtmlEncode( string.Format( "{0}: {1}, {2}  ({3})", row["EmployeeID"] as string, row["LastName"] as string, row["FirstName"] as string, ssn ) );

						q2.Reset( qry2 );
						empKey.AddWhereParms( q2, "@FK_Employees" );
						DataTable tbl2 = q2.Run();

						List<EmpLicense> empLicenses = new List<EmpLicense>( tbl2.Rows.Count );

						foreach ( DataRow row2 in tbl2.Rows )
						{
							// A license is dropped when GetLicenseType finds no matching entry in
							// the loaded types.
							SLicenseType type = GetLicenseType( new PrimaryKey( row2, "FK_LicenseTypes", PrimaryKey.EOwner.eUnknown ), types );

							if ( type != null )
							{
								EmpLicense el = new EmpLicense();
								el.mLicKey = new PrimaryKey( row2, PrimaryKey.EOwner.eUnknown );
								el.mType = type;
								// mExp is set only when Exp is present. The validation loop
								// ignores licenses without an expiry.
								el.mHasExp = !row2.IsNull( "Exp" );
								if ( el.mHasExp )
									el.mExp = (DateTime)row2["Exp"];
								el.mValid = Query.ExtractBool( row2, "Valid", false );
								el.mChecked = false;
								empLicenses.Add( el );
							}
						}

						//Validate All of the licenses
						foreach ( EmpLicense el in empLicenses )
						{
							if ( el.mHasExp )
							{
								bool go = true;								// Check everything
								// A license is skipped when the employee also holds a valid,
								// unexpired license of the superseding type. For example, if type
								// A is superseded by B, an expired A is not reported while a valid
								// B has not yet expired.
								if ( el.mType.mSupercededBy != null )		// Check if it's superseded by another type
								{
									foreach ( EmpLicense ell in empLicenses )	// Look and see if there's one that supercedes it
									{
										if ( ell.mType.mKey == el.mType.mSupercededBy )
										{
											if ( ell.mValid && ell.mHasExp && ell.mExp >= System.DateTime.Today )
											{
												go = false;						// It's okay, so continue
												break;
											}
										}
									}
									if ( !go )
										continue;
								}

								// A license is also skipped when another license of the same type
								// is valid and not expired, such as a renewal stored as a separate
								// row.
								foreach ( EmpLicense el2 in empLicenses )
								{
									if ( ( el2 != el ) && ( el2.mType.mKey == el.mType.mKey ) )
									{
										if ( el2.mValid && el2.mHasExp && el2.mExp >= System.DateTime.Today )
										{
											go = false;
											break;
										}
									}
								}

								if ( go )
								{
									// Builds the License Mgr text from recent history for this
									// employee and license type. Each entry reads "added date:
									// status  PSB50 date", and entries after the first are
									// preceded by <BR />.
									lm.Reset( lmqry );
									lm.AddInputParameter( "@FK_Employees", empKey );
									lm.AddInputParameter( "@FK_LicenseTypes", el.mType.mKey );
									lm.AddInputParameter( "@DateAdded", lm90date );
									DataTable lmtbl = lm.Run();

									string lmDetails = "";
									foreach ( DataRow rr in lmtbl.Rows )
									{
										LicenseManagerSys.EEmpStatus status = (LicenseManagerSys.EEmpStatus)(byte)rr["Status"];
										DateTime? psb50 = rr.IsNull( "PSB50" ) ? null : (DateTime?)rr["PSB50"];
										DateTime added = (DateTime)rr["DateAdded"];
										string detail = string.Format( "{3}{1}: {0}  {2}", LicenseManagerSys.Status( status ), added.ToShortDateString(), psb50 == null ? "" : psb50.Value.ToShortDateString(), lmDetails.Length > 0 ? "<BR />" : "" );
										lmDetails += detail;
									}

									// With the defaults, a license that expired 20 days ago goes
									// to Expired, and one that expired 100 days ago is ignored.
									// One due in 20 days goes to Expiring in bold, one due in 60
									// days goes to Expiring in plain text, and one due in 120 days
									// is ignored.
									if ( el.mExp <= today )
									{
										if ( el.mExp >= notifyFloor )
										{
											// mReportExp controls only the report row. The
											// employee notification below is still recorded when
											// it is false.
											if ( el.mType.mReportExp )
											{
												var row2 = new TriggerResultRow();
												res.Rows.Add( row2 );
												row2.Key = empKey;
												row2.KeyOwner = HQ.PrimaryKey.EOwner.eEmployee;
												row2.Fields = new string[] { emp, el.mExp.ToShortDateString(), el.mType.mName, lmDetails, "" };
												// ActionsField points at the last field, which is
												// left empty (index 4 here).
												row2.ActionsField = row2.Fields.Length - 1;
											}

											// A failed notification is swallowed so one employee
											// cannot stop the rest of the run.
											try
											{
												if ( inNotifyEmployee )
													Employee.RecordEvent( empKey, mConnMgr, Employee.EEvents.eNotifyViaEmail, "Your license has expired.  Please contact the VALMEMEX office immediately.\n\n\t" + el.mType.mName );
											}
											catch { }
										}
									}
									else if ( el.mExp <= expired )
									{
										if ( el.mType.mReportExp )
										{
											var row2 = new TriggerResultRow();
											res2.Rows.Add( row2 );
											row2.Key = empKey;
											row2.KeyOwner = HQ.PrimaryKey.EOwner.eEmployee;
											// Expiry dates that fall inside the shorter
											// ExpiringSoon window are wrapped in <b>.
											if ( el.mExp <= expiredSoon )
												row2.Fields = new string[] { emp, "<b>" + el.mExp.ToShortDateString() + "</b>", el.mType.mName, lmDetails, "" };
											else
												row2.Fields = new string[] { emp, el.mExp.ToShortDateString(), el.mType.mName, lmDetails, "" };
											row2.ActionsField = row2.Fields.Length - 1;
										}

										try
										{
											if ( inNotifyEmployee )
												Employee.RecordEvent( empKey, mConnMgr, Employee.EEvents.eNotifyViaEmail, "Your license will expire soon.  Please contact the VALMEMEX office as soon as possible." +
																		"If your renewal is in progress, you may disregard this notice.\n\n\t" + el.mType.mName );
										}
										catch { }
									}
								}
							}
						}
					}
					ui.StopTask();
				}
			}

			// This point is reached after the last division or after an mStop break.
			lm.Close();
			q1.Close();
			q2.Close();
			nq2.Close();
			nq1.Close();

			return results;
		}

		/// <summary>
		/// Reads every skilltypes row into an SLicenseType made from Descr, the row key and the
		/// ReportExp flag. The superseding type is passed as null, so skill types never supersede
		/// one another.
		/// </summary>
		protected List<SLicenseType> LoadSkillTypes()
		{
			string qry = "SELECT * FROM skilltypes";
			Query q = new Query( mConnMgr, qry, "skilltypes" );
			DataTable tbl = q.Run();
			q.Close();

			List<SLicenseType> types = new List<SLicenseType>( tbl.Rows.Count );
			foreach ( DataRow row in tbl.Rows )
			{
				SLicenseType type = new SLicenseType( row["Descr"] as string, new PrimaryKey( row, PrimaryKey.EOwner.eUnknown ), Query.ExtractBool( row, "ReportExp", false ), null );
				types.Add( type );
			}
			return types;
		}

		/// <summary>
		/// Follows the license check, with these differences: only active employees of the primary
		/// division, fixed 60-day windows, no superseding or same-type check, and no License Mgr
		/// column. Notifications are always recorded. A division with nothing to report keeps a
		/// null entry in the returned array.
		/// </summary>
		protected TriggerResult[] ProcessSkillChecks( IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger )
		{
			ui.ShowMessage( "Checking Skills" );

			//Executed Query 1
			string qry = "SELECT " + HQ.PrimaryKey.KeyFields + ",EmployeeID,SSN,LastName,FirstName FROM employees " +
								" WHERE Status=@Status AND Classification=@Classification AND FK_Divisions=@FK_Divisions ORDER BY LastName";
			Query q1 = new Query( mConnMgr, qry, "employees" );

			//Executed Query 2
			string qry2 = "SELECT " + HQ.PrimaryKey.KeyFields + ",Exp,FK_SkillTypes,Valid FROM skills WHERE FK_Employees=@FK_Employees";
			Query q2 = new Query( mConnMgr, qry2, "skills" );

			//Get divisions
			string [] names;
			var divs = GetDivisions( out names );
			TriggerResult [] results = new TriggerResult[divs.Length];

			//Set today and plus/minus 60 days
			DateTime today = System.DateTime.Today;
			// Both windows are fixed at 60 days: expiring up to 60 days ahead, and expired no more
			// than 60 days ago.
			DateTime expired = today.AddDays( 60 );
			DateTime notifyFloor = today.AddDays( -60 );

			for ( int i = 0; i < divs.Length; i++ )
			{
				if ( mStop )
					break;

				var divKey = divs[i];
				TriggerResult result = new TriggerResult();
				result.Columns = new string[] { "Employee", "Expiration", "Type", "Action" };
				result.Division = divKey;
				result.EventName = "Skill Check Report";
				result.EventDetails = "This report shows currently expired or expiring skills.";
				result.Sections = new List<TriggerResultSection>( divs.Length );

				var res = new TriggerResultSection();
				res.Columns = result.Columns;
				res.SectionName = "Expired Skills";
				res.SectionDetails = "This section details skills that have already expired.";
				res.Rows = new List<TriggerResultRow>();

				var res2 = new TriggerResultSection();
				res2.Columns = result.Columns;
				res2.SectionName = "Expiring Skills";
				res2.SectionDetails = "This section details skills that have already expired.";
				res2.Rows = new List<TriggerResultRow>();

				//Query 1 Setup
				q1.Reset( qry );
				q1.AddInputParameter( "@Status", (int)Employee.EStatus.eActive );
				q1.AddInputParameter( "@Classification", (int)Employee.EClassification.eEmployee );
				q1.AddInputParameter( "@FK_Divisions", divKey );

				//Run Query 1
				System.Data.DataTable dt = q1.Run();
				// The skill types are reloaded for each division.
				var types = LoadSkillTypes();

				ui.StartTask( "Checking Skills for " + names[i] );
				int iRow = 0;

				//Process Each Employee
				foreach ( System.Data.DataRow dr in dt.Rows )
				{
					ui.UpdateTask( (double)iRow++ / (double)dt.Rows.Count );

					//Get the employee ID
					PrimaryKey empKey = new PrimaryKey( dr, PrimaryKey.EOwner.eUnknown );

					//Build the message that outlines the employee's ID
					string ssn = SSNFilter.Format( dr["SSN"] as string );
					string emp = WebUtility.HtmlEncode( string.Format( "{0}: {1}, {2}  ({3})", dr["EmployeeID"] as string, dr["LastName"] as string, dr["FirstName"] as string, ssn ) );

					//Query 2 Setup
					q2.Reset( qry2 );
					empKey.AddWhereParms( q2, "@FK_Employees" );

					//Get the list of all the employee's skills
					System.Data.DataTable dt2 = q2.Run();
					// Employees with no skills are skipped after their progress update.
					if ( dt2.Rows.Count == 0 )
						continue;

					//Create the list of license items from the data
					List<EmpLicense> empLicenses = new List<EmpLicense>( dt2.Rows.Count );

					//Setup each license
					foreach ( System.Data.DataRow dr2 in dt2.Rows )
					{
						SLicenseType type = GetLicenseType( new PrimaryKey( dr2, "FK_SkillTypes", PrimaryKey.EOwner.eUnknown ), types );

						if ( type != null )
						{
							EmpLicense el = new EmpLicense();
							el.mLicKey = new PrimaryKey( dr2, PrimaryKey.EOwner.eUnknown );
							el.mType = type;
							el.mHasExp = !dr2.IsNull( "Exp" );
							if ( el.mHasExp )
								el.mExp = (DateTime)dr2["Exp"];
							el.mValid = Query.ExtractBool( dr2, "Valid", false );
							el.mChecked = false;
							empLicenses.Add( el );
						}
					}

					//Validate All of the licenses
					foreach ( EmpLicense el in empLicenses )
					{
						// Skills without an expiration date are never reported.
						if ( el.mHasExp )
						{
							//If already expired, report and notify
							if ( el.mExp <= today )
							{
								if ( el.mExp >= notifyFloor )
								{
									if ( el.mType.mReportExp )
									{
										var row2 = new TriggerResultRow();
										res.Rows.Add( row2 );
										row2.Key = empKey;
										row2.KeyOwner = HQ.PrimaryKey.EOwner.eEmployee;
										row2.Fields = new string[] { emp, el.mExp.ToShortDateString(), el.mType.mName, "" };
										row2.ActionsField = row2.Fields.Length - 1;
									}
									// This notification call has no try block, so an exception
									// from it ends the whole skill check and propagates to the
									// caller.
									Employee.RecordEvent( empKey, mConnMgr, Employee.EEvents.eNotifyViaEmail, "Your skill or certification has expired.  Please contact the VALMEMEX office immediately.\n\n\t" + el.mType.mName );
								}
							}
							//Notify if the license is about to expire
							else if ( el.mExp <= expired )
							{
								if ( el.mType.mReportExp )
								{
									var row2 = new TriggerResultRow();
									res2.Rows.Add( row2 );
									row2.Key = empKey;
									row2.KeyOwner = HQ.PrimaryKey.EOwner.eEmployee;
									row2.Fields = new string[] { emp, el.mExp.ToShortDateString(), el.mType.mName, "" };
									row2.ActionsField = row2.Fields.Length - 1;
								}
								Employee.RecordEvent( empKey, mConnMgr, Employee.EEvents.eNotifyViaEmail, "Your skill or certification will expire soon.  Please contact the VALMEMEX office as soon as possible." +
																				"If your renewal is in progress, you may disregard this notice.\n\n\t" + el.mType.mName );
							}
						}
					}
				}

				// Sections are attached only when one of them has rows. Otherwise results[i] stays
				// null.
				if ( res.Rows.Count > 0 || res2.Rows.Count > 0 )
				{
					results[i] = result;
					result.Sections.Add( res );
					result.Sections.Add( res2 );
				}
				ui.StopTask();
			}

			q1.Close();
			q2.Close();
			return results;
		}

		/// <summary>
		/// Scales an image to inWidth while keeping its aspect ratio, and returns the bytes encoded
		/// as JPEG. The height is truncated: a 1280x960 image becomes 640x480, or 64x48 for a
		/// thumbnail. An image narrower than inWidth is enlarged.
		/// </summary>
		private byte[] ProcessImage( Image inImage, int inWidth )
		{
			double rat = (double)inImage.Height / (double)inImage.Width;
			int height = (int)(inWidth * rat);
			Size newSize = new Size( inWidth, height );
			Bitmap bmp = new Bitmap( inImage, newSize );
			MemoryStream mem = new MemoryStream();
			bmp.Save( mem, ImageFormat.Jpeg );
			byte [] array = mem.ToArray();
			mem.Close();
			bmp.Dispose();
			return array;
		}

		/// <summary>
		/// If the stored photo is wider than 640 pixels, it is replaced in place with a 640-wide
		/// copy. A 64-wide thumbnail is then inserted and linked to the photo's key. The thumbnail
		/// is scaled from the decoded original bitmap, not from the replacement.
		/// </summary>
		private void ProcessImage( DataRow row, NonQuery nq )
		{
			//First, resize the image, if we need to
			PrimaryKey key = new PrimaryKey( row, PrimaryKey.EOwner.eUnknown );
			// A GDI+ Bitmap built from a stream needs that stream open while it is used, so mem is
			// closed only after both resizes.
			MemoryStream mem = new MemoryStream( (byte [])row["Photo"] );
			Bitmap bmp = new Bitmap( mem );
			if ( bmp.Width > 640 )
			{
				string qry = "UPDATE empphotos SET Photo=@Photo WHERE " + HQ.PrimaryKey.WhereClause;
				nq.Reset( qry );
				nq.AddInputParameter( "@Photo", ProcessImage( bmp, 640 ) );
				key.AddWhereParms( nq );
				nq.Run();
			}

			//Second, insert the thumb now that we know it will be a good size
			string qry2 = "INSERT empphotothumbs SET Photo=@Photo, FK_EmpPhotos=@FK_EmpPhotos";
			nq.Reset( qry2 );
			nq.AddInputParameter( "@Photo", ProcessImage( bmp, 64 ) );
			nq.AddInputParameter( "@FK_EmpPhotos", key );
			nq.Run();
			mem.Close();
		}

		/// <summary>
		/// Adds thumbnails for employee photos that have none, refetching each photo by key before
		/// passing it to ProcessImage. Any exception is logged and ends the pass. StopTask runs
		/// after the catch, and the early return calls it itself.
		/// </summary>
		private void ProcessImages( IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger )
		{
			try
			{
				ui.StartTask( "Checking Employee Photos" );

				//Get The list of employee photos that don't have thumbs
				string qry = "SELECT empphotos.PK_Index FROM empphotos " +
					"LEFT JOIN empphotothumbs ON empphotothumbs.FK_EmpPhotos=empphotos.PK_Index " +
					"INNER JOIN employees ON empphotos.FK_Employees=employees.PK_Index " +
					"WHERE empphotothumbs.Photo IS NULL AND Classification=@Classification";
				// Photo IS NULL on the left-joined thumbnail table selects photos that have no
				// thumbnail row. Only keys are fetched here, so each blob is loaded one at a time
				// in the loop.
				Query q = new Query( mConnMgr, qry, "empphotos" );
				q.AddInputParameter( "@Classification", (int)Employee.EClassification.eEmployee );
				DataTable tbl = q.Run();
				if ( tbl.Rows.Count == 0 )
				{
					ui.StopTask();
					q.Close();
					logger.Log( "No photos to process" );
					return;
				}
				logger.Log( string.Format( "Updating {0} employee photos", tbl.Rows.Count ) );

				//Setup
				NonQuery nq = new NonQuery( mConnMgr );
				// Filtering by PK_Index returns the single photo row, so the left join does not
				// change the result.
				qry = "SELECT empphotos.PK_Index, empphotos.Photo FROM empphotos " +
					"LEFT JOIN empphotothumbs ON empphotothumbs.FK_EmpPhotos=empphotos.PK_Index " +
					"WHERE empphotos.PK_Index=@PK_Index";
				int rows = 0;
				foreach ( DataRow row in tbl.Rows )
				{
					if ( mStop )
						break;

					q.Reset( qry );
					q.AddInputParameter( "@PK_Index", row["PK_Index"] );
					DataTable tbl2 = q.Run();
					// Rows[0] expects the photo, found by the first query, to still exist.
					ProcessImage( tbl2.Rows[0], nq );

					rows++;
					ui.UpdateTask( (double)rows / (double)tbl.Rows.Count );
				}
				nq.Close();
				q.Close();
			}
			catch ( Exception ex )
			{
				logger.Error( ex, "Could not process employee photos" );
			}
			ui.StopTask();
		}

		/// <summary>
		/// Normalises the zip code by trimming it and removing hyphens. It then queries the public
		/// HUBZone lookup service with the escaped address fields. An invalid zip, an empty reply
		/// or any exception sets outErr and returns false. outErr is empty only after a completed
		/// lookup.
		/// </summary>
		private static bool IsHUB( DataRow inRow, ref string outErr )
		{
			bool ret = false;

			try
			{
				outErr = "";
				string street = inRow["Address"] as string;
				string city = inRow["City"] as string;
				string state = inRow["State"] as string;
				string zip = inRow["Zip"] as string;
				// A null Zip throws here, and the catch turns that into outErr. For example,
				// "12345-6789" becomes "123456789", length 9, which passes; "1234" fails.
				zip = zip.Trim();
				zip = zip.Replace( "-", "" );
				if ( zip.Length != 5 && zip.Length != 9 )
				{
					outErr = "Zipcode is invalid";
					return false;
				}

				string url = "http://map.sba.gov/hubzone/hzqry.asp?command=address&STREET=" + Uri.EscapeDataString( street ?? "" ) + "&CITY=" + Uri.EscapeDataString( city ?? "" ) +
							 "&STATE=" + Uri.EscapeDataString( state ?? "" ) + "&ZIPCODE=" + Uri.EscapeDataString( zip );

				WebClient web = new WebClient();
				string res = web.DownloadString( url );
				if ( res == null || res.Length == 0 )
				{
					outErr = "No response from server";
					return false;
				}

				// The result is true only when the reply contains this exact phrase, including its
				// double space.
				ret = res.Contains( "IS  HUBZone qualified" );
			}
			catch ( Exception ex )
			{
				outErr = ex.Message;
			}

			return ret;
		}

		/// <summary>
		/// Checks addresses whose HUBZone flag is still NULL and that belong to non-deleted
		/// employees with classification values up to the employee value. It returns null when
		/// there are none. Otherwise it returns a single result with no division, and its rows sit
		/// on the result itself, not in sections.
		/// </summary>
		protected TriggerResult[] ProcessHUBZoneChecks( IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger )
		{
			ui.ShowMessage( "Processing Addresses (HUBZone)" );
			string qry = "SELECT addresses.PK_Index AS AddrKey,Descr,Address,City,State,Zip,HUBZone,employees.PK_Index AS EmpKey, employees.LastName, employees.FirstName, employees.EmployeeID " +
						 "FROM addresses INNER JOIN employees ON addresses.FK_Employees=employees.PK_Index " +
						 "WHERE addresses.HUBZone IS NULL " +
						 "  AND employees.Classification<=@Classification AND employees.Status<@Status";
			Query q = new Query( mConnMgr, qry, "addresses" );
			q.AddInputParameter( "@Classification", (int)Employee.EClassification.eEmployee );
			q.AddInputParameter( "@Status", (int)Employee.EStatus.eDeleted );
			DataTable tbl = q.Run();
			q.Close();

			if ( tbl.Rows.Count == 0 )
				return null;
			ui.StartTask( "Process Addresses (HUBZone)" );
			logger.Log( "Processing + " + tbl.Rows.Count + " addresses" );

			//Set up a single line report
			TriggerResult [] results = new TriggerResult[1];
			TriggerResult result = results[0] = new TriggerResult();
			result.Columns = new string[] { "Employee", "Is HUB", "Address", "Error", "Actions" };
			result.Division = null;
			result.EventDetails = "This report lists employees that have been checked for HUBZone status.";
			result.EventName = "HUBZone Report";
			result.Rows = new List<TriggerResultRow>( tbl.Rows.Count );

			//Setup updating
			qry = "UPDATE addresses SET HUBZone=@HUBZone WHERE " + HQ.PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery( mConnMgr );

			//Set up the limiting criteria
			Criteria criteria = null;
			EvalLog evalLog = null;
			// The optional trigger criteria are built once, and their evaluation log is reset for
			// each address.
			if ( trigger.CriteriaKey != null )
			{
				criteria = new Criteria( mConnMgr, trigger.CriteriaKey );
				evalLog = new EvalLog( EvalLog.ELogType.eNone );
			}

			int rows = 0;
			foreach ( DataRow row in tbl.Rows )
			{
				ui.UpdateTask( (double)rows++ / (double)tbl.Rows.Count );
				PrimaryKey empKey = new PrimaryKey( row, "EmpKey", PrimaryKey.EOwner.eUnknown );
				if ( criteria != null )
				{
					evalLog.Reset();
					var result2 = criteria.Evaluate( mConnMgr, empKey, evalLog, null );
					// An address whose employee fails the criteria gets neither a report row nor
					// an update.
					if ( result2==false )
						continue;
				}

				string err = "";
				bool hub = IsHUB( row, ref err );
				// HUBZone is written only after an error-free lookup. Addresses that failed keep
				// NULL and are picked up again on a later run.
				if ( err.Length == 0 )
				{
					nq.Reset( qry );
					nq.AddInputParameter( "@HUBZone", hub );
					nq.AddInputParameter( "@PK_Index", row["AddrKey"] );
					nq.Run();
				}
				else
				{
					logger.Debug( "HUBZone Verification Error: " + err );
				}

				{
					// Every address that passes the criteria is reported, including failed
					// lookups, which show "No" together with the error text.
					TriggerResultRow row2 = new TriggerResultRow();
					result.Rows.Add( row2 );
					// Each value is HTML-encoded separately so the literal <br /> between street
					// and city stays markup.
					row2.Fields = new string[] { WebUtility.HtmlEncode( string.Format( "{0} {1}", row["FirstName"], row["LastName"] ) ), (hub ? "Yes" : "No"), 
												string.Format( "{0}<br />{1}, {2} {3}", WebUtility.HtmlEncode( Convert.ToString( row["Address"] ) ), WebUtility.HtmlEncode( Convert.ToString( row["City"] ) ),
																WebUtility.HtmlEncode( Convert.ToString( row["State"] ) ), WebUtility.HtmlEncode( Convert.ToString( row["Zip"] ) ) ), WebUtility.HtmlEncode( err ), "" };
					row2.Key = empKey;
					row2.KeyOwner = PrimaryKey.EOwner.eEmployee;
					row2.ActionsField = row2.Fields.Length - 1;
				}
			}
			nq.Close();
			ui.StopTask();
			return results;
		}

		/// <summary>
		/// Hands the SDN change check to SDNProcessor. It produces no report.
		/// </summary>
		private void ProcessSDNUpdate( IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger )
		{
			ui.ShowMessage( "Checking for SDN Updates" );
			logger.Log( "Checking for SDN Updates" );
			SDNProcessor sdn = new SDNProcessor( mConnMgr );
			sdn.CheckForSDNChanges( logger );
		}
	}
}
