/*
 * Prints an employee's licence photo and ID badge and opens their schedule printing. Badge
 * printing runs in steps: confirm printer and options, load the employee's data with their newest
 * photo, check eligibility, and pick the badge templates. It then makes sure the template files
 * exist on disk, shows or hides report objects to match the employee's qualifications and
 * division, prints one or two sides, and records the issue. Each step reads the shared connection
 * manager. The run stops quietly whenever the user cancels a printer or dialog prompt.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using HQ.Reports;
using HQ.Scheduling;

namespace HQ
{
	/// <summary>
	/// Represents a specific emplpoyee.
	/// </summary>
	public partial class Employee : System.IDisposable
	{
        #region Barcodes & Badges

        /// <summary>
        /// Sorts by Date descending and then PK_Index descending, so the first row is the newest
        /// photo, and the higher key wins when two photos share a date. With no photos it returns
        /// null and leaves outDateTime unchanged. Otherwise the Date column is cast directly, so it
        /// must not be null.
        /// </summary>
        public static PrimaryKey GetLastPictureKey(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, ref DateTime? outDateTime)
        {
            String cmd = "SELECT PK_Index, Date FROM empphotos WHERE FK_Employees=@FK_Employees ORDER BY Date DESC,PK_Index DESC";
            Query q = new Query(inConnMgr, cmd, "empphotos");
            q.AddInputParameter("@FK_Employees", inEmployeeKey);

            // find the latest photo
            DataTable t = q.Run();
            q.Close();
            // An employee with no photo rows gives a null key, which callers check before adding a
            // photo filter.
            if (t.Rows.Count == 0)
            {
                return null;
            }
            // Only the first row matters because the ORDER BY puts the newest photo there.
            outDateTime = (DateTime)t.Rows[0]["Date"];
            return new PrimaryKey(t.Rows[0]);
        }

        /// <summary>
        /// Opens the TOPS licensing portal for the person, with their TOPS information beside it.
        /// </summary>
        public static void ShowPSBWebsite(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
        {
            TOPSSupport.GetTOPSSupport(inConnMgr).OpenPSBWebsiteForEmployee(inEmployeeKey);
        }

        /// <summary>
        /// Prints the employee's newest photo through the HQ.Reports.EmployeePic report. It refuses
        /// if there is no photo or the photo is older than six months.
        /// </summary>
        public static void PrintLicensePicture(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
        {
            // The base query joins every photo of the employee. When a newest-photo key exists,
            // the extra condition narrows the join to that single photo.
            String cmd = "SELECT employees.FirstName,employees.LastName,employees.EmployeeID,empphotos.Photo FROM employees INNER JOIN empphotos ON empphotos.FK_Employees=employees.PK_Index WHERE employees." + PrimaryKey.WhereClause;

            DateTime? photoDate = null;
            PrimaryKey photoKey = GetLastPictureKey(inConnMgr, inEmployeeKey, ref photoDate);
            // Without a photo key the INNER JOIN still returns no rows for an employee with no
            // photos. The empty-result check below then catches that case.
            if (photoKey != null)
            {
                cmd += " AND empphotos.PK_Index=@EmpPhoto";
            }
            Query q = new Query(inConnMgr, cmd, "employees");
            inEmployeeKey.AddWhereParms(q);
            if (photoKey != null)
            {
                photoKey.AddWhereParms(q, "@EmpPhoto");
            }

            // find the relevant person
            DataTable t = q.Run();
            q.Close();
            // A row can exist with a null Photo column, so both conditions lead to the same "photo
            // missing" message.
            if (t.Rows.Count == 0 || t.Rows[0].IsNull("Photo"))
            {
                MessageBox.Show(EmployeeLocalization.s_PrintPhotoMissing, EmployeeLocalization.s_PrintPhotoErrTitle);
                return;
            }
            // If photoDate is still null, the lifted comparison is false and the age check is
            // skipped. Otherwise any photo dated before six months ago is rejected.
            if (photoDate < DateTime.Today.AddMonths(-6))
            {
                MessageBox.Show(EmployeeLocalization.s_PrintPhotoMissing, EmployeeLocalization.s_PrintPhotoInvalidTitle);
                return;
            }

            // generate the report
            ReportProxy r = new ReportProxy("HQ.Reports.EmployeePic", t, inConnMgr, true);

            // A null printer from either lookup or preparation means nothing is selected or the
            // user backed out, so the method returns without printing.
            Printer p = Printer.GetPrinter("EmployeeLicensePic", EmployeeLocalization.s_PhotoPrinter);
            if (p == null)
            {
                return;
            }
            p = p.PrepareToPrint("EmployeeLicensePic", EmployeeLocalization.s_PrintLicPhotoTitle, EmployeeLocalization.s_PrintLicPhoto);
            if (p == null)
            {
                return;
            }
            p.SetupReport(r);

            // print the report
            r.PrintToPrinter(1, true, 1, 1);
            // The report is closed and disposed only after the print call, so a report built here
            // is not released on the early printer returns above.
            r.Close();
            r.Dispose();
        }

        /// <summary>
        /// Starts from the employee's primary division values in inRow and may replace them with an
        /// alternate division the user picks. It returns false when the print should be abandoned,
        /// meaning the user cancelled or picked a key that matches no row. It returns true to go on
        /// with whatever values the ref parameters now hold. Ref values are only overwritten when
        /// the matching column is non-null, so the caller's defaults survive missing data.
        /// </summary>
        private static bool GetBadgeTemplate(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, DataRow inRow, ref String template1, ref String template2, ref int sides, ref bool landscape1, ref bool landscape2, ref String empDiv, ref String empDivName)
        {
            if (!inRow.IsNull("Division"))
            {
                empDiv = inRow["Division"] as String;
            }
            if (!inRow.IsNull("DivName"))
            {
                empDivName = inRow["DivName"] as String;
            }
            if (!inRow.IsNull("BadgeTemplate1"))
            {
                template1 = inRow["BadgeTemplate1"] as String;
            }
            if (!inRow.IsNull("BadgeTemplate2"))
            {
                template2 = inRow["BadgeTemplate2"] as String;
            }
            if (!inRow.IsNull("BadgeSides"))
            {
                // BadgeSides is unboxed as a byte, so the column must come back as that type. It
                // is then widened into the int sides.
                sides = (byte)inRow["BadgeSides"];
            }
            if (!inRow.IsNull("BadgeOrient1"))
            {
                landscape1 = Query.ExtractBool(inRow, "BadgeOrient1");
            }
            if (!inRow.IsNull("BadgeOrient2"))
            {
                landscape2 = Query.ExtractBool(inRow, "BadgeOrient2");
            }

            // Lists the active alternate divisions linked to this employee, using the same column
            // aliases as the caller's query. Rows from both queries can then be read with
            // identical column names.
            String cmd = "SELECT divisions.PK_Index, divisions.BadgeTemplate1, divisions.BadgeTemplate2,divisions.BadgeSides, divisions.BadgeOrient1, divisions.BadgeOrient2,divisions.Name AS DivName, divisions.Prefix";
            cmd += " as Division FROM altdivisions LEFT JOIN divisions ON altdivisions.FK_Divisions=divisions.PK_Index LEFT JOIN employees";
            cmd += " ON altdivisions.FK_Employees=employees.PK_Index WHERE altdivisions.FK_Employees=@FK_Employees AND divisions.Active=@Active";

            Query q = new Query(inConnMgr, cmd, "altdivisions");
            q.AddInputParameter("@FK_Employees", inEmployeeKey);
            q.AddInputParameter("@Active", true);

            DataTable t = q.Run();
            q.Close();

            // check if there are others we can select from
            if (t.Rows.Count == 0)
            {
                // With no active alternate divisions there is nothing to choose, so the primary
                // division values stand.
                return true;
            }
            // The first list row stands for the primary division. It has a null key and starts
            // selected, so accepting the default returns a null selection.
            PKListDialog d = new PKListDialog(EmployeeLocalization.s_PrintBadgeDivTitle, EmployeeLocalization.s_PrintBadgeDiv, false);
            d.AddColumn("Division");
            PKListItem basedIndex = new PKListItem((PrimaryKey)null, inRow["DivName"] as String); // alternate key will be mapped to null fk
            d.AddRow(basedIndex, true);

            // baseHasTemplate becomes true if the primary values already carry a first template or
            // any alternate row defines BadgeTemplate1. Only then is the choice dialog shown.
            bool baseHasTemplate = template1 != null;

            // Each alternate row is added with its division name as the single displayed column.
            foreach (DataRow r in t.Rows)
            {
                String[] weeks = { r["DivName"] as String };
                d.AddRow(r, weeks);

                if (!r.IsNull("BadgeTemplate1"))
                {
                    baseHasTemplate = true;
                }
            }
            if (!baseHasTemplate)
            {
                // not enough choices to bother about
                return true;
            }

            // Cancel aborts the whole badge print, which is different from choosing the primary
            // division.
            if (d.ShowDialog() == DialogResult.Cancel)
            {
                return false;
            }
            // A null selection is the primary row added above, so the values read from inRow are
            // kept.
            PrimaryKey s = d.Selection;
            if (s == null)
            {
                return true;
            }
            // Finds the alternate row whose PK_Index matches the selection and copies its division
            // and badge settings over the primary ones.
            foreach (DataRow r in t.Rows)
            {
                if (s == (long)r["PK_Index"])
                {
                    if (!r.IsNull("Division"))
                    {
                        empDiv = r["Division"] as String;
                    }
                    if (!r.IsNull("DivName"))
                    {
                        empDivName = r["DivName"] as String;
                    }
                    if (!r.IsNull("BadgeSides"))
                    {
                        sides = (byte)r["BadgeSides"];
                    }
                    if (!r.IsNull("BadgeTemplate1"))
                    {
                        template1 = r["BadgeTemplate1"] as String;
                    }
                    else
                    {
                        // An alternate division without its own first template falls back to the
                        // default template name the caller also starts with.
                        template1 = "EmployeeBadge_1";
                    }
                    if (!r.IsNull("BadgeTemplate2"))
                    {
                        template2 = r["BadgeTemplate2"] as String;
                    }
                    else
                    {
                        // An alternate division without a second template clears template2, so the
                        // caller prints a single-template badge.
                        template2 = null;
                    }
                    if (!r.IsNull("BadgeOrient1"))
                    {
                        landscape1 = Query.ExtractBool(r, "BadgeOrient1");
                    }
                    if (!r.IsNull("BadgeOrient2"))
                    {
                        landscape2 = Query.ExtractBool(r, "BadgeOrient2");
                    }
                    return true;
                }
            }
            // Reached only if the selected key matches no alternate row, and the caller treats it
            // as an abort.
            return false;
        }

        /// <summary>
        /// Returns true when basedir + template + ".rpt" exists or has just been written from the
        /// documents table. A null template returns false. A missing or ambiguous stored copy shows
        /// an error and returns false.
        /// </summary>
        private static bool VerifyBadgeTemplate(ConnMgr inConnMgr, String basedir, String template)
        {
            if (template == null)
            {
                return false;
            }
            // The path is built by plain concatenation, so basedir must already end with a
            // directory separator, as the caller's "\\Templates\\" does.
            FileInfo fi = new FileInfo(basedir + template + ".rpt");
            if (fi.Exists)
            {
                return true;
            }

            // The stored file is looked up by its file name including the .rpt extension and by
            // the fixed document type parameter.
            String cmd = "SELECT FileDate, FileData FROM documents WHERE FK_DocTypes=@FK_DocTypes AND FileName=@FileName";
            Query q = new Query(inConnMgr, cmd, "documents");
            q.AddInputParameter("@FK_DocTypes", 38);
            q.AddInputParameter("@FileName", template + ".rpt");

            DataTable t = q.Run();
            q.Close();
            // Exactly one stored row is required. Both zero and duplicate matches are reported as
            // a missing template.
            if (t.Rows.Count != 1)
            {
                MessageBox.Show(EmployeeLocalization.s_PrintBadgeMissingTemp, EmployeeLocalization.s_Error);
                return false;
            }

            // CreateNew fails if the file appeared after the Exists check. The stored bytes are
            // written whole into the new file.
            FileStream wStr = fi.Open(FileMode.CreateNew, FileAccess.ReadWrite);
            byte[] b = (byte[])t.Rows[0]["FileData"];
            wStr.Write(b, 0, b.Length);
            wStr.Close();
            // Setting LastWriteTime to the stored FileDate makes the local copy carry the stored
            // document's date instead of the time it was written.
            fi.LastWriteTime = (DateTime)t.Rows[0]["FileDate"];
            return true;
        }

        /// <summary>
        /// Drives the whole badge run. It chooses printer and options, loads and validates the
        /// employee row, resolves templates, and then prints. A single template prints both faces
        /// as one duplex job. With two templates it prints the front, asks for confirmation, then
        /// prints the back. CompleteBadge records the issue after the last side prints.
        /// </summary>
        public static void PrintBadge(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
        {
            Printer p = Printer.GetPrinter("EmployeeBadge", EmployeeLocalization.s_BadgePrinter);
            if (p == null)
            {
                return;
            }

            // The options dialog can change the printer and supplies the site name, badge number
            // and any equipment or card data that CompleteBadge later records.
            EmpBadgeOptions options = new EmpBadgeOptions(inConnMgr, p, "EmployeeBadge");
            if (options.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            p = options.Printer;

            // get the basic data
            String cmd = "SELECT employees.FirstName,employees.LastName,employees.EmployeeID,employees.PIN,employees.Status,employees.Classification,empphotos.Photo,ranks.Descr as `Rank`,titles.Descr as Title,divisions.Name AS DivName, divisions.Prefix as Division, divisions.BadgeTemplate1, divisions.BadgeTemplate2,divisions.BadgeSides, divisions.BadgeOrient1, divisions.BadgeOrient2, @Site AS Site FROM employees";
            // The INNER JOINs to empphotos and divisions mean an employee with no photo or no
            // primary division produces no rows and is reported as missing a photo.
            cmd += " INNER JOIN empphotos ON empphotos.FK_Employees=employees.PK_Index LEFT JOIN ranks ON employees.FK_Ranks=ranks.PK_Index LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index";
            cmd += " INNER JOIN divisions ON employees.FK_Divisions=divisions.PK_Index WHERE employees." + PrimaryKey.WhereClause;

            // The newest photo key limits the joined photos to one, as in PrintLicensePicture, so
            // row 0 holds the current photo.
            PrimaryKey photoKey = GetLastPictureKey(inConnMgr, inEmployeeKey);
            if (photoKey != null)
            {
                cmd += " AND empphotos.PK_Index=@EmpPhoto";
            }
            Query q = new Query(inConnMgr, cmd, "employees");
            q.AddInputParameter("@Site", options.SiteName);
            inEmployeeKey.AddWhereParms(q);
            if (photoKey != null)
            {
                photoKey.AddWhereParms(q, "@EmpPhoto");
            }

            DataTable t = q.Run();
            q.Close();
            if (t.Rows.Count == 0 || t.Rows[0].IsNull("Photo"))
            {
                MessageBox.Show(EmployeeLocalization.s_PrintBadgeMissingPhoto, EmployeeLocalization.s_PrintBadgeMisingPhotoTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Status and Classification are read as long and cast to the nested enums, so they
            // must be non-null integers in the row.
            HQ.Employee.EStatus st = (HQ.Employee.EStatus)(long)t.Rows[0]["Status"];
            HQ.Employee.EClassification cl = (HQ.Employee.EClassification)(long)t.Rows[0]["Classification"];
            // Only the employee and contractor classifications may receive badges, and an inactive
            // status blocks either one.
            if ((cl != HQ.Employee.EClassification.eEmployee && cl != HQ.Employee.EClassification.eContractor) || st == HQ.Employee.EStatus.eInactive)
            {
                MessageBox.Show(EmployeeLocalization.s_PrintBadgeIneligible, EmployeeLocalization.s_PrintBadgeIneligibleTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // These division values come from the primary division and may be replaced by
            // GetBadgeTemplate with an alternate division's values.
            String empDivision = t.Rows[0]["Division"] as String;
            String empDivName = t.Rows[0]["DivName"] as String;

            // Templates live in a Templates folder under the application base directory, and
            // VerifyBadgeTemplate fills it from the database on demand.
            String dir = AppDomain.CurrentDomain.BaseDirectory + "\\Templates\\";
            // Defaults used when the division row leaves a setting null: one default front
            // template, no back template, two sides, first face portrait and second face
            // landscape.
            String template1 = "EmployeeBadge_1";
            String template2 = null;
            int sides = 2;
            bool landscape1 = false, landscape2 = true;
            // A false result means the user cancelled the division choice or picked an unmatched
            // key, so nothing is printed or recorded.
            if (!GetBadgeTemplate(inConnMgr, inEmployeeKey, t.Rows[0], ref template1, ref template2, ref sides, ref landscape1, ref landscape2, ref empDivision, ref empDivName))
            {
                return;
            }

            // An empty second template name counts as no second template, which selects the
            // single-template duplex path.
            if (template2 != null && template2.Length == 0)
            {
                template2 = null;
            }
            // A division badge definition with zero sides cannot be printed and is reported as a
            // bad definition.
            if (sides < 1)
            {
                MessageBox.Show(EmployeeLocalization.s_PrintBadgeBadgeDef, EmployeeLocalization.s_PrintBadgeIneligibleTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Both templates must be present before printing starts, so a missing back template
            // stops the run before the front is printed.
            if (!VerifyBadgeTemplate(inConnMgr, dir, template1))
            {
                return;
            }
            if (template2 != null && !VerifyBadgeTemplate(inConnMgr, dir, template2))
            {
                return;
            }
            // A single template prints with Duplex on. The final print argument becomes sides, for
            // example 2, so one job covers both faces. With a second template the first job prints
            // only 1.
            ReportProxy r = new ReportProxy(dir + template1 + ".rpt", t, inConnMgr, false);

            p.Landscape = landscape1;
            if (template2 == null)
            {
                r.Duplex = true;
            }
            p.SetupReport(r);

            // Qualification decorations are applied only to the first template's report. The
            // second side gets only site and division details.
            SetupBadgeDecorations(inConnMgr, inEmployeeKey, r);
            SetupBadgeDetails(r, options, empDivision);

            // print the report (whether one or two-sided)
            r.PrintToPrinter(1, true, 1, template2 == null ? sides : 1);
            // When one side is wanted, or one template already covered both faces, the badge is
            // finished after this single job.
            if (sides < 2 || template2 == null)
            {
                CompleteBadge(inConnMgr, options, inEmployeeKey, empDivName);
                return;
            }

            // get user confirmation
            if (MessageBox.Show(EmployeeLocalization.s_BadgePrintSide1, EmployeeLocalization.s_BadgePrintSide1Title, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
            {
                // Cancelling between sides skips the back and also skips CompleteBadge, so no
                // history, checkout or credential is recorded.
                return;
            }

            // The second side uses a fresh report built from template2 with the same data table
            // and its own orientation.
            r = new ReportProxy(dir + template2 + ".rpt", t, inConnMgr, true);
            p.Landscape = landscape2;

            p.SetupReport(r);
            SetupBadgeDetails(r, options, empDivision);

            // print the report (second side)
            r.PrintToPrinter(1, true, 1, 1);
            CompleteBadge(inConnMgr, options, inEmployeeKey, empDivName);
        }

        /// <summary>
        /// With a serial number selected, it logs the print and then issues the equipment in order:
        /// a checkout row, an Available decrement and a credential row, all through one reused
        /// NonQuery. It finishes with an equipment history entry. Without a serial number it only
        /// logs the print against the division name.
        /// </summary>
        private static void CompleteBadge(ConnMgr inConnMgr, EmpBadgeOptions opt, PrimaryKey inEmployeeKey, String empdivname)
        {
            // The detail text includes the badge number only when one was entered. Site "North"
            // with badge "42" gives "Site: North (Badge Number: 42)", and with no badge number it
            // gives "Site: North".
            if (opt.SerialNumberKey != null)
            {
                // add history and log entries
                String dls = "Site: " + opt.SiteName + (opt.BadgeNum.Length == 0 ? "" : " (Badge Number: " + opt.BadgeNum + ")");
                AddHistoryEntry(inEmployeeKey, inConnMgr, EEvents.eBadgePrinted, "Badge Printed", dls);
                RecordEvent(inEmployeeKey, inConnMgr, EEvents.eBadgePrinted, dls);

                // record equipment checkout
                String cmd = "INSERT INTO eq_checkout SET FK_Equipment=@FK_Equipment, FK_SerialNumbers=@FK_SerialNumbers,FK_Employees=@FK_Employees, Quantity=@Quantity, Date=@Date";
                // Each checkout records a quantity of 1 dated today, matching the single unit
                // taken from Available below.
                NonQuery nq = new NonQuery(inConnMgr, cmd);
                nq.AddInputParameter("@FK_Equipment", opt.EquipmentKey);
                nq.AddInputParameter("@FK_SerialNumbers", opt.SerialNumberKey);
                nq.AddInputParameter("@FK_Employees", inEmployeeKey);
                nq.AddInputParameter("@Quantity", 1);
                nq.AddInputParameter("@Date", DateTime.Today);
                nq.Run();

                // update equipment
                cmd = "UPDATE equipment SET Available=Available-1 WHERE " + PrimaryKey.WhereClause;
                // Reset swaps in the new command text before the next set of parameters is added
                // to the same NonQuery.
                nq.Reset(cmd);
                opt.EquipmentKey.AddWhereParms(nq);
                nq.Run();

                // record credential
                cmd = "INSERT credentials SET Active=@Active, Owner=@Owner, OwnerKey=@OwnerKey,";
                // The credential stores the card codes chosen in the options dialog and links to
                // the same serial number as the checkout.
                cmd += "CardCode=@CardCode, CardSiteCode=@CardSiteCode, CardBaseCode=@CardBaseCode,";
                cmd += "FK_SerialNumbers=@FK_SerialNumbers";
                nq.Reset(cmd);

                nq.AddInputParameter("@Active", true);
                nq.AddInputParameter("@OwnerKey", inEmployeeKey);
                nq.AddInputParameter("@Owner", 1);
                nq.AddInputParameter("@CardCode", opt.CardCode);
                nq.AddInputParameter("@CardSiteCode", opt.SiteCode);
                nq.AddInputParameter("@CardBaseCode", opt.BaseCode);
                nq.AddInputParameter("@FK_SerialNumbers", opt.SerialNumberKey);
                nq.Run();
                nq.Close();

                // add entry to the asset's history for this event.
                Equipment.AddHistoryEntry(opt.EquipmentKey, inConnMgr, Equipment.EEvents.eCheckedOut, 1, EmployeeLocalization.s_PrintBadgeHistPrefix + " " + opt.BadgeNum + " " + EmployeeLocalization.s_PrintBadgeHistMid + " " + opt.SiteName, PrimaryKey.EOwner.eEmployee, inEmployeeKey);
            }
            else
            {
                // The division name recorded here is the one finally chosen, which may be an
                // alternate division rather than the primary one.
                AddHistoryEntry(inEmployeeKey, inConnMgr, EEvents.eBadgePrinted, EmployeeLocalization.s_PrintBadgeHist, empdivname);
				RecordEvent(inEmployeeKey, inConnMgr, EEvents.eBadgePrinted, empdivname);
			}
		}

        /// <summary>
        /// Extract code information from badges to optionally control decorations.
        /// </summary>
        private static bool SetupBadgeDecorations_Code(int inCode, ReportProxy inReport, ref int outLargeBadgeIconCode, bool inUseLargeIcon)
        {
            // Code 0 means no badge decoration, returns false and is not counted by the callers.
            if (inCode == 0)
            {
                return false;
            }
            // small badge icon
            try
            {
                // Small icons are report objects named "WM" + code + "s" in section 2, so code 5
                // unhides "WM5s". A missing object or section is ignored by the empty catch.
                String name = "WM" + inCode.ToString() + "s";
                ReportProxy.ReportObject obj1 = inReport.ReportDefinition.Sections[2].ReportObjects[name];
                if (obj1 != null)
                {
                    obj1.ObjectFormat.EnableSuppress = false;
                }
            }
            catch
            {
            }
            // Only the first code flagged as main gets a large icon. Once outLargeBadgeIconCode is
            // non-zero, later main codes get only their small icon.
            if (inUseLargeIcon && outLargeBadgeIconCode == 0)
            {
                // large badge icon (used to indicate a primary badge qualification)
                try
                {
                    String name = "WM" + inCode.ToString() + "L";
                    ReportProxy.ReportObject obj2 = inReport.ReportDefinition.Sections[2].ReportObjects[name];
                    if (obj2 != null)
                    {
                        obj2.ObjectFormat.EnableSuppress = false;
                    }
                }
                catch
                {
                }
                // The code is recorded even if the "L" object is absent, which still blocks large
                // icons for later codes.
                outLargeBadgeIconCode = inCode;
            }
            // Any non-zero code counts as found, whether or not matching report objects exist.
            return true;
        }

        /// <summary>
        /// Read authorizations with badge codes and setup decorations
        /// </summary>
        private static int SetupBadgeDecorations_Auths(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, ReportProxy inReport, ref int outLargeBadgeIconCode)
        {
            // Only permitted authorizations with a non-zero badge code are read. The row loop
            // skips any row whose Permission is false.
            String cmd = "SELECT authorizations.Permission,authtypes.BadgeCode,authtypes.BadgeMain FROM authorizations INNER JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index";
            cmd += " WHERE authorizations.FK_Employees=@FK_Employees AND authorizations.Permission=@Valid AND authtypes.BadgeCode!=0";

            Query q = new Query(inConnMgr, cmd, "authorizations");
            q.AddInputParameter("@Valid", true);
            inEmployeeKey.AddWhereParms(q, "@FK_Employees");

            DataTable t = q.Run();
            q.Close();

            // Counts the codes passed on to SetupBadgeDecorations_Code for the caller's total.
            int n = 0;
            foreach (DataRow r in t.Rows)
            {
                // The query already filters on Permission, so this check only repeats that rule
                // for each row.
                if (!Query.ExtractBool(r, "Permission"))
                {
                    continue;
                }
                if (SetupBadgeDecorations_Code((int)(long)r["BadgeCode"], inReport, ref outLargeBadgeIconCode, Query.ExtractBool(r, "BadgeMain")))
                {
                    n++;
                }
            }
            return n; // return the number of valid codes found
        }

        /// <summary>
        /// Read skills with badge codes and setup decorations
        /// </summary>
        private static int SetupBadgeDecorations_Skills(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, ReportProxy inReport, ref int outLargeBadgeIconCode)
        {
            // Reads valid skills whose skill type carries a non-zero badge code, and each badge
            // code becomes an icon through the shared helper.
            String cmd = "SELECT skills.Valid,skilltypes.BadgeCode,skilltypes.BadgeMain FROM skills INNER JOIN skilltypes ON skills.FK_SkillTypes=skilltypes.PK_Index";
            cmd += " WHERE skills.FK_Employees=@FK_Employees AND skills.Valid=@Valid AND skilltypes.BadgeCode!=0";

            Query q = new Query(inConnMgr, cmd, "skills");
            q.AddInputParameter("@Valid", true);
            inEmployeeKey.AddWhereParms(q, "@FK_Employees");

            DataTable t = q.Run();
            q.Close();

            // Counts only non-zero codes, which the query's BadgeCode!=0 filter already
            // guarantees.
            int n = 0;
            foreach (DataRow r in t.Rows)
            {
                if (SetupBadgeDecorations_Code((int)(long)r["BadgeCode"], inReport, ref outLargeBadgeIconCode, Query.ExtractBool(r, "BadgeMain")))
                {
                    n++;
                }
            }
            return n; // return the number of valid codes found
        }

        /// <summary>
        /// Read licenses with badge codes and setup decorations
        /// </summary>
        private static int SetupBadgeDecorations_Licenses(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, ReportProxy inReport, ref int outLargeBadgeIconCode)
        {
            // Licences follow the same pattern as skills: valid rows with a non-zero badge code,
            // counted for the caller.
            String cmd = "SELECT licenses.Valid,licensetypes.BadgeCode,licensetypes.BadgeMain FROM licenses INNER JOIN licensetypes ON licenses.FK_LicenseTypes=licensetypes.PK_Index";
            cmd += " WHERE licenses.FK_Employees=@FK_Employees AND licenses.Valid=@Valid AND licensetypes.BadgeCode!=0";

            Query q = new Query(inConnMgr, cmd, "licenses");
            q.AddInputParameter("@Valid", true);
            inEmployeeKey.AddWhereParms(q, "@FK_Employees");

            DataTable t = q.Run();
            q.Close();

            int n = 0;
            foreach (DataRow r in t.Rows)
            {
                if (SetupBadgeDecorations_Code((int)(long)r["BadgeCode"], inReport, ref outLargeBadgeIconCode, Query.ExtractBool(r, "BadgeMain")))
                {
                    n++;
                }
            }
            return n; // return the number of valid codes found
        }

        /// <summary>
        /// Setup report to enable appropriate secondary badge decorations
        /// </summary>
        private static void SetupBadgeDecorations(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, ReportProxy inReport)
        {
            // badgeIconCode is shared across all three readers, so authorizations get first claim
            // on the large icon, then skills, then licences.
            int numCodes = 0;
            int badgeIconCode = 0;
            bool drawBorder = false;
            // The border depends only on authorization codes. Skills and licences add icons but
            // never the border.
            numCodes += SetupBadgeDecorations_Auths(inConnMgr, inEmployeeKey, inReport, ref badgeIconCode);
            if (numCodes > 0)
            {
                drawBorder = true;
            }
            numCodes += SetupBadgeDecorations_Skills(inConnMgr, inEmployeeKey, inReport, ref badgeIconCode);
            numCodes += SetupBadgeDecorations_Licenses(inConnMgr, inEmployeeKey, inReport, ref badgeIconCode);

            // MainBorder is looked up in section 2, and a missing object or section is ignored.
            if (drawBorder)
            {
                try
                {
                    ReportProxy.ReportObject obj = inReport.ReportDefinition.Sections[2].ReportObjects["MainBorder"];
                    if (obj != null)
                    {
                        obj.ObjectFormat.EnableSuppress = false;
                    }
                }
                catch
                {
                }
            }

            // suppress small icon for qualification replaced by large icon.
            if (numCodes == 1 && badgeIconCode != 0)
            {
                // When the employee has exactly one code and it took the large icon, its small
                // icon is hidden again so the code does not appear twice. With two or more codes
                // both icon sizes stay visible.
                try
                {
                    String name = "WM" + badgeIconCode.ToString() + "s";
                    ReportProxy.ReportObject obj = inReport.ReportDefinition.Sections[2].ReportObjects[name];
                    if (obj != null)
                    {
                        obj.ObjectFormat.EnableSuppress = true;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Walks every object in every report section. It unhides SiteName when a site was entered,
        /// and unhides division objects whose names list the employee's division prefix.
        /// </summary>
        private static void SetupBadgeDetails(ReportProxy inReport, EmpBadgeOptions opt, string empdiv)
        {
            for (int i = 0; i < inReport.ReportDefinition.Sections.Count; i++)
            {
                foreach (ReportProxy.ReportObject obj in inReport.ReportDefinition.Sections[i].ReportObjects)
                {
                    String name = obj.Name;
                    // An empty site name leaves the SiteName object in whatever state the template
                    // gives it.
                    if (opt.SiteName.Length > 0 && name == "SiteName")
                    {
                        obj.ObjectFormat.EnableSuppress = false;
                    }
                    // Objects named "DIV" followed by three-character prefixes apply to each
                    // listed division. "DIVABCXYZ" is shown for division "ABC" or "XYZ".
                    if (name.StartsWith("DIV"))
                    {
                        int start = 3;
                        // Reads the name three characters at a time from index 3. For a
                        // nine-character name it checks indexes 3 and 6 and stops at 9. A trailing
                        // group shorter than three characters is ignored.
                        while (start + 3 <= name.Length)
                        {
                            String div = name.Substring(start, 3);
                            start += 3;
                            // The prefix match ignores case, and the first match unhides the
                            // object and ends the scan of that name.
                            if (String.Compare(div, empdiv, true) == 0)
                            {
                                obj.ObjectFormat.EnableSuppress = false;
                                break;
                            }
                        }
                    }
                }
            }
        }

        #endregion
        #region Scheduling

        /// <summary>
        /// Without a start date the schedule dialog opens with a date seven days from today.
        /// </summary>
        public static void PrintSchedule(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
        {
            new PrintSchedules(inConnMgr, inEmployeeKey, PrimaryKey.EOwner.eEmployee, DateTime.Today.AddDays(7)).ShowDialog();
        }

        public static void PrintSchedule(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, DateTime inStartDate)
        {
            new PrintSchedules(inConnMgr, inEmployeeKey, PrimaryKey.EOwner.eEmployee, inStartDate).ShowDialog();
        }

        /// <summary>
        /// Loads the employee's actual shifts between inStart and inEnd first, then passes the same
        /// list to LoadPermanentSchedules so both sources end up in one returned list.
        /// </summary>
        public static List<SPrintShiftData> GetPrintShiftData(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, DateTime inStart, DateTime inEnd)
        {
            List<SPrintShiftData> list = LoadActualShifts(inConnMgr, inEmployeeKey, inStart, inEnd);
            LoadPermanentSchedules(inConnMgr, list, inEmployeeKey, inStart, inEnd);
            return list;
        }

        #endregion
    }
}
