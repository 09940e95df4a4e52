/*
 * Builds report sections for a poly contract summary and runs a guarded open-shift notification
 * pass. The sections cover exam lengths per examiner from test logs, video requests, subpoenas and
 * hearings, and exam locations. Each section method fills a TriggerResultSection with column
 * headers and one TriggerResultRow per line. Every row carries a key, the key's owner type and an
 * ActionsField of -1. The methods share mConnMgr for their queries. The exam-length and location
 * methods update PCS_Examiner objects in a caller-supplied list. OpenPostsNotifications uses the
 * sProcessingOpenPostsNotifications flag to refuse to start while a previous run is still in
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using HQ.App;

namespace HQ.ActionSys;

public partial class ActionProcessor
{
    /// <summary>
    /// Reads each test series that has an examiner, pairs the start and end log events into minute
    /// intervals, and adds those intervals to the matching examiner's running totals. It then emits
    /// one row of per-exam averages for each examiner and a final overall row. Totals are added
    /// with +=, so they build on whatever values the supplied examiner objects already hold.
    /// </summary>
    private TriggerResultSection ProcessPolyContractSummarySection_ExamLength(
        DataTable dt, List<PCS_Examiner> examiners,
        IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
    {
        string cmdStr = $"SELECT Type, LogDate FROM testlog WHERE FK_TestSeries=@TestSeriesKey ORDER BY LogDate";
        // One Query object is reused for every series through Reset and is closed once all rows
        // are done.
        Query q = new Query(mConnMgr, false);
        int count = 0;

        foreach (DataRow row in dt.Rows)
        {
            // Rows without an examiner are skipped entirely, so they count toward neither an
            // examiner nor the overall count.
            if (!row.IsNull("ExaminerKey"))
            {
                q.Reset(cmdStr);
                q.AddInputParameter("@TestSeriesKey", (long)row["TestSeriesKey"]);
                DataTable dt2 = q.Run();
                // A series with no log entries adds nothing and is not counted.
                if (dt2.Rows.Count == 0)
                    continue;

                // Each nullable marks the start of an interval that is currently open, and null
                // means no interval is open. Login and pre-test start share movieStart,
                // pretestStart tracks the post-test interval, and movieStop tracks video play.
                DateTime? movieStart = null, examStart = null, pretestStart = null, movieStop = null, beginExamTime = null, endExamTime = null;
                bool inExam = false;
                double pretestLength = 0, examLength = 0, postTestLength = 0, videoLength = 0;

                foreach (DataRow row2 in dt2.Rows)
                {
                    DateTime date = (DateTime)row2["LogDate"];
                    Tests.ETestLogging type = (Tests.ETestLogging)(int)row2["Type"];

                    switch (type)
                    {
                        case Tests.ETestLogging.eLogin:
                            // Only the first opening event is kept. For login at 9:00, login again
                            // at 9:05 and logout at 9:20, 20 minutes are added.
                            if (movieStart == null) movieStart = date;
                            break;

                        case Tests.ETestLogging.eLogout:
                            // A logout with no open start adds nothing but still clears the
                            // interval.
                            if (movieStart != null) pretestLength += date.Subtract(movieStart.Value).TotalMinutes;

                            movieStart = null;
                            break;

                        case Tests.ETestLogging.eStartPreTest: if (movieStart == null) movieStart = date; break;

                        case Tests.ETestLogging.eEndPretest:
                            // Because inExam becomes true at the first exam start and is never
                            // reset, beginExamTime ends up holding the last pre-test end seen
                            // before that first exam start.
                            if (!inExam) beginExamTime = date;
                            if (movieStart != null) pretestLength += date.Subtract(movieStart.Value).TotalMinutes;
                            movieStart = null;
                            break;

                        case Tests.ETestLogging.eStartExam:
                            inExam = true;
                            // A second exam start without an end replaces the open start, so the
                            // earlier portion is not counted.
                            examStart = date;
                            break;

                        case Tests.ETestLogging.eEndExam:
                            // Only the first exam end is kept for the fallback span below.
                            if (endExamTime == null) endExamTime = date;
                            if (examStart != null) examLength += date.Subtract(examStart.Value).TotalMinutes;
                            examStart = null;
                            break;

                        case Tests.ETestLogging.eStartPosttest:
                            pretestStart = date;
                            break;

                        case Tests.ETestLogging.eEndPostTest:
                            if (pretestStart != null)
                                postTestLength += date.Subtract(pretestStart.Value).TotalMinutes;
                            pretestStart = null;
                            break;

                        case Tests.ETestLogging.eMoviePlay:
                            // Play opens the video interval; repeated plays before a stop keep the
                            // first play time.
                            if (movieStop == null) movieStop = date;
                            break;

                        case Tests.ETestLogging.eMovieStop:
                            if (movieStop != null) videoLength += date.Subtract(movieStop.Value).TotalMinutes;
                            movieStop = null;
                            break;
                    }
                }

                // Check for exam less than five minutes
                if (examLength < 5)
                {
                    // When the logged exam intervals total under 5 minutes, the span from
                    // beginExamTime to endExamTime replaces them, provided both are set. For a
                    // pre-test ending at 10:00 and the first exam end at 11:30 on the same day, a
                    // logged 3 minutes becomes 90.
                    if (beginExamTime != null && endExamTime != null)
                    {
                        // If the two times fall on different calendar days, the summed intervals
                        // are kept.
                        if (beginExamTime.Value.Date == endExamTime.Value.Date)
                            examLength = endExamTime.Value.Subtract(beginExamTime.Value).TotalMinutes;
                    }
                }

                count++;
                // The series is now counted and its lengths are added to the examiner found for
                // this row's ExaminerKey.
                PCS_Examiner examiner = PCS_Examiner.Find(new PrimaryKey(row, "ExaminerKey"), examiners);
                examiner.ExamCount++;
                examiner.TotVideoLength += videoLength;
                examiner.TotPretestLength += pretestLength;
                // Video minutes fall inside the pre-test intervals, so they are taken back out. A
                // 30-minute pre-test with 12 minutes of video adds 18.
                examiner.TotPretestLength -= videoLength;
                examiner.TotExamLength += examLength;
                examiner.TotPosttestLength += postTestLength;
            }
        }
        q.Close();

        TriggerResultSection ret = new TriggerResultSection();
        ret.Rows = new List<TriggerResultRow>();
        ret.Columns = new string[] {"Examiner", "Exam Count", "Video Length","Pre-test Length",
            "Exam Length", "Post-test Length", "Total Length" };
        ret.SectionName = "Average Exam Length";
        ret.SectionDetails = "";

        double allVideo = 0, allPretest = 0, allExam = 0, allPosttest = 0;
        ui.StartTask($"Processing data for {ret.SectionName}", false);
        foreach (PCS_Examiner examiner in examiners)
        {
            // Each average is the examiner's total divided by the number of exams credited to that
            // examiner.
            examiner.AvgVideoLength = examiner.TotVideoLength / examiner.ExamCount;
            examiner.AvgPretestLength = examiner.TotPretestLength / examiner.ExamCount;
            examiner.AvgExamLength = examiner.TotExamLength / examiner.ExamCount;
            examiner.AvgPosttestLength = examiner.TotPosttestLength / examiner.ExamCount;

            // The per-examiner total column adds the pre-test, exam and post-test averages. Video
            // is left out because its minutes are already inside the pre-test figure.
            double allExaminerTest = examiner.AvgPretestLength + examiner.AvgExamLength + examiner.AvgPosttestLength;

            allVideo += examiner.AvgVideoLength;
            allPretest += examiner.AvgPretestLength;
            allExam += examiner.AvgExamLength;
            allPosttest += examiner.AvgPosttestLength;

            TriggerResultRow resultRow = new TriggerResultRow();
            ret.Rows.Add(resultRow);
            resultRow.Key = examiner.Key;
            resultRow.KeyOwner = PrimaryKey.EOwner.eTestExaminer;
            // Minutes are floored, and hours use G2 (two significant digits). An average of 95
            // minutes shows as "95 min | 1.6 hours".
            resultRow.Fields = new string[] { examiner.Name, $"{examiner.ExamCount}",
                $"{Math.Floor(examiner.AvgVideoLength)} min", $"{Math.Floor(examiner.AvgPretestLength)} min",
                $"{Math.Floor(examiner.AvgExamLength)} min", $"{Math.Floor(examiner.AvgPosttestLength)} min",
                $"{Math.Floor(allExaminerTest)} min | {allExaminerTest/60:G2} hours" };

            resultRow.ActionsField = -1;
        }
        // The overall figures are the mean of the examiners' averages, so every examiner weighs
        // the same regardless of exam count. Averages of 40 (over 10 exams) and 60 (over 1 exam)
        // give an overall 50, while the count column shows the total number of series.
        allVideo /= examiners.Count;
        allPretest /= examiners.Count;
        allExam /= examiners.Count;
        allPosttest /= examiners.Count;
        double allTest = allPretest + allExam + allPosttest;

        TriggerResultRow resultRow2 = new TriggerResultRow();
        ret.Rows.Add(resultRow2);
        // A null key marks this as the summary row rather than a particular examiner.
        resultRow2.Key = null;
        resultRow2.KeyOwner = PrimaryKey.EOwner.eTestExaminer;
        resultRow2.Fields = new string[] { "Overall", $"{count}",
                $"{Math.Floor(allVideo)} min", $"{Math.Floor(allPretest)} min",
                $"{Math.Floor(allExam)} min", $"{Math.Floor(allPosttest)} min",
                $"{Math.Floor(allTest)} min | {allTest/60:G2} hours"};
        resultRow2.ActionsField = -1;

        return ret;
    }
    /// <summary>
    /// Collects video requests whose due date falls in the half-open range [startDate, endDate).
    /// Requests come from two sources: group member field values, and history entries whose comment
    /// text carries the dates. Rows from the two sources are appended one after the other without
    /// merging.
    /// </summary>
    private TriggerResultSection ProcessPolyContractSummarySection_Videos(DataTable dt,
        DateTime startDate, DateTime endDate, IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
    {
        TriggerResultSection ret = new TriggerResultSection();
        ret.Rows = new List<TriggerResultRow>();
        ret.Columns = new string[] { "Examinee", "Exam Date", "Request Due Date" };
        ret.SectionName = "Video Requests";
        ret.SectionDetails = "";

        // Each correlated subquery pulls one field value for the member and yields NULL when the
        // member has no row for that field.
        string cmdStr = "SELECT FK_Employees, FirstName, LastName,"
            + $"(SELECT DateTimeValue FROM empgroupmemfields WHERE empgroupmemfields.FK_EmpGroupMems=empgroupmems.PK_Index AND FK_EmpGroupFields=@ExamDateFieldKey) AS ExamDate,"
            + $"(SELECT DateTimeValue FROM empgroupmemfields WHERE empgroupmemfields.FK_EmpGroupMems=empgroupmems.PK_Index AND FK_EmpGroupFields=@DueDateFieldKey) AS DueDate "
            + $"FROM empgroupmems INNER JOIN employees ON empgroupmems.FK_Employees=employees.PK_Index "
            + $"WHERE FK_Groups=@FK_Groups ORDER BY LastName, FirstName";

        Query q = new Query(mConnMgr, cmdStr, "empgroupmems", false);
        q.AddInputParameter("@ExamDateFieldKey", 3781);
        q.AddInputParameter("@DueDateFieldKey", 3787);
        q.AddInputParameter("@FK_Groups", 477);

        // Members with no due date produce no row.
        foreach (DataRow row in q.Run().Rows)
        {
            DateTime? dueDate =
                            (!row.IsNull("DueDate")) ? (DateTime?)row["DueDate"]
                            : null;

            if (dueDate != null)
            {
                if (dueDate < startDate) continue;
                if (dueDate >= endDate) continue;

                // ExamDate is cast directly, so a row in range needs an exam date value.
                DateTime examDate = (DateTime)row["ExamDate"];
                PrimaryKey examinee = new PrimaryKey(row, "FK_Employees");
                string examineeName = $"{row["LastName"]}, {row["FirstName"]}";

                TriggerResultRow resultRow = new TriggerResultRow();
                ret.Rows.Add(resultRow);
                resultRow.Key = examinee;
                resultRow.KeyOwner = PrimaryKey.EOwner.eEmployee;
                resultRow.Fields = new string[] { examineeName,
                        examDate.ToShortDateString(), (dueDate != null) ? dueDate.Value.ToShortDateString() : "" };
                resultRow.ActionsField = -1;
            }
        }

        // The examinee keys come from dt's ExamineeKey column and are inserted as a list into the
        // SQL text for the IN clause.
        string examineeKeys = PrimaryKey.BuildList("ExamineeKey", dt);
        cmdStr = $"SELECT FK_Employees, Comment, FirstName, LastName FROM history "
             + $"INNER JOIN employees ON history.FK_Employees=employees.PK_Index "
             + $"WHERE Date>=@StartDate AND Event=@Event AND FK_Employees IN {examineeKeys} ORDER BY LastName, FirstName";
        q.Reset(cmdStr);
        q.AddInputParameter("@StartDate", startDate);
        q.AddInputParameter("@Event", 1003); // Polygraph DVD Request
        foreach (DataRow row in q.Run().Rows)
        {
            // Carriage returns are removed before splitting so that CRLF and LF comments split
            // alike. The first line must be exactly the request title.
            string[] parts = (row["Comment"] as string).Replace("\r", "").Split('\n');
            if (parts[0] != "Polygraph DVD Request") continue;

            PrimaryKey examinee = new PrimaryKey(row, "FK_Employees");
            DateTime? dueDate = null, examDate = null;

            foreach (string part in parts)
            {
                string tmp2 = part.Trim();
                // "Due Date: " is 10 characters and "Exam Date: " is 11, so Substring keeps only
                // the text after each label. If a label appears on several lines, the last one
                // wins.
                if (tmp2.StartsWith("Due Date: "))
                {
                    dueDate = DateTime.Parse(tmp2.Substring(10));
                }
                else if (tmp2.StartsWith("Exam Date: "))
                {
                    examDate = DateTime.Parse(tmp2.Substring(11));
                }
            }

            // Entries with no parsed due date, or a due date outside [startDate, endDate), are
            // dropped.
            if (dueDate == null || dueDate.Value < startDate || dueDate.Value >= endDate) continue;

            string examineeName = $"{row["LastName"]}, {row["FirstName"]}";

            TriggerResultRow resultRow = new TriggerResultRow();
            ret.Rows.Add(resultRow);
            resultRow.Key = examinee;
            resultRow.KeyOwner = PrimaryKey.EOwner.eEmployee;
            resultRow.Fields = new string[] { examineeName, 
                    (examDate != null) ? examDate.Value.ToShortDateString() : "",
                    dueDate.Value.ToShortDateString() };
            resultRow.ActionsField = -1;
        }
        q.Close();

        return ret;
    }
    /// <summary>
    /// Lists subpoena and hearing group members whose subpoena date, or hearing date when no
    /// subpoena date is set, falls in [startDate, endDate). It then appends rows from request
    /// history entries built the same way as in the video section.
    /// </summary>
    private TriggerResultSection ProcessPolyContractSummarySection_Hearings(DataTable dt,
        DateTime startDate, DateTime endDate, IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
    {
        TriggerResultSection ret = new TriggerResultSection();
        ret.Rows = new List<TriggerResultRow>();
        ret.Columns = new string[] {"Examiner", "Examinee", "Subpoena Date","Hearing Date",
            "Testified"};
        ret.SectionName = "Subpoenas and Hearings";
        ret.SectionDetails = "";

        // Use the Subpoena and Hearing group to collect the information
        string cmdStr = "SELECT FK_Employees, FirstName, LastName,"
            + "(SELECT TextValue FROM empgroupmemfields WHERE empgroupmemfields.FK_EmpGroupMems=empgroupmems.PK_Index AND FK_EmpGroupFields=@ExamineeFieldKey) AS ExamineeName,"
            + "(SELECT DateTimeValue FROM empgroupmemfields WHERE empgroupmemfields.FK_EmpGroupMems=empgroupmems.PK_Index AND FK_EmpGroupFields=@HearingDateFieldKey) AS HearingDate,"
            + "(SELECT DateTimeValue FROM empgroupmemfields WHERE empgroupmemfields.FK_EmpGroupMems=empgroupmems.PK_Index AND FK_EmpGroupFields=@SubpoenaDateFieldKey) AS SubpoenaDate,"
            + "(SELECT BoolValue FROM empgroupmemfields WHERE empgroupmemfields.FK_EmpGroupMems=empgroupmems.PK_Index AND FK_EmpGroupFields=@TestifiedFieldKey) AS Testified "
            + $"FROM empgroupmems LEFT JOIN employees ON empgroupmems.FK_Employees=employees.PK_Index "
            + $"WHERE FK_Groups=@FK_Groups ORDER BY LastName, FirstName";

        // The LEFT JOIN keeps members whose employee row is absent; their name columns are DBNull
        // and format as empty text.
        Query q = new Query(mConnMgr, cmdStr, "empgroupmems", false);
        q.AddInputParameter("@ExamineeFieldKey", 2953);
        q.AddInputParameter("@HearingDateFieldKey", 2954);
        q.AddInputParameter("@SubpoenaDateFieldKey", 2955);
        q.AddInputParameter("@TestifiedFieldKey", 2957);
        q.AddInputParameter("@FK_Groups", 391);

        foreach (DataRow row in q.Run().Rows)
        {
            DateTime? hearingDate =
                            (!row.IsNull("HearingDate")) ? (DateTime?)row["HearingDate"]
                            : null;
            DateTime? subpoenaDate =
                            (!row.IsNull("SubpoenaDate")) ? (DateTime?)row["SubpoenaDate"]
                            : null;
            // The hearing date stands in when there is no subpoena date. Members with neither date
            // are skipped.
            if (subpoenaDate == null) subpoenaDate = hearingDate;

            if (subpoenaDate != null)
            {
                if (subpoenaDate < startDate) continue;
                if (subpoenaDate >= endDate) continue;

                // When the member has no employee key, the row gets a null key.
                PrimaryKey examiner = (row.IsNull("FK_Employees")) ? null
                    :  new PrimaryKey(row, "FK_Employees");
                string examinerName = $"{row["LastName"]}, {row["FirstName"]}";
                string examineeName = $"{row["ExamineeName"]}";

                TriggerResultRow resultRow = new TriggerResultRow();
                ret.Rows.Add(resultRow);
                resultRow.Key = examiner;
                resultRow.KeyOwner = PrimaryKey.EOwner.eEmployee;
                // A missing Testified value falls back to false and shows as "No".
                resultRow.Fields = new string[] { examinerName, examineeName, 
                    (subpoenaDate != null) ? subpoenaDate.Value.ToShortDateString() : "",
                    (hearingDate != null) ? hearingDate.Value.ToShortDateString() : "",
                    Query.ExtractBool(row, "Testified", false) ? "Yes" : "No" };
                resultRow.ActionsField = -1;
            }
        }

        // The second pass reads request history entries for the examinees in dt, parsed with the
        // same rules as in the video section.
        string examineeKeys = PrimaryKey.BuildList("ExamineeKey", dt);
        cmdStr = $"SELECT FK_Employees, Comment, FirstName, LastName FROM history "
             + $"INNER JOIN employees ON history.FK_Employees=employees.PK_Index "
             + $"WHERE Date>=@StartDate AND Event=@Event AND FK_Employees IN {examineeKeys} ORDER BY LastName, FirstName";
        q.Reset(cmdStr);
        q.AddInputParameter("@StartDate", startDate);
        q.AddInputParameter("@Event", 1003); // Polygraph DVD Request
        foreach (DataRow row in q.Run().Rows)
        {
            string[] parts = (row["Comment"] as string).Replace("\r", "").Split('\n');
            if (parts[0] != "Polygraph DVD Request") continue;

            PrimaryKey examinee = new PrimaryKey(row, "FK_Employees");
            DateTime? dueDate = null, examDate = null;

            foreach (string part in parts)
            {
                string tmp2 = part.Trim();
                if (tmp2.StartsWith("Due Date: "))
                {
                    dueDate = DateTime.Parse(tmp2.Substring(10));
                }
                else if (tmp2.StartsWith("Exam Date: "))
                {
                    examDate = DateTime.Parse(tmp2.Substring(11));
                }
            }

            if (dueDate == null || dueDate.Value < startDate || dueDate.Value >= endDate) continue;

            string examineeName = $"{row["LastName"]}, {row["FirstName"]}";

            TriggerResultRow resultRow = new TriggerResultRow();
            ret.Rows.Add(resultRow);
            resultRow.Key = examinee;
            resultRow.KeyOwner = PrimaryKey.EOwner.eEmployee;
            resultRow.Fields = new string[] { examineeName,
                    (examDate != null) ? examDate.Value.ToShortDateString() : "",
                    dueDate.Value.ToShortDateString() };
            resultRow.ActionsField = -1;
        }
        q.Close();

        return ret;
    }
    /// <summary>
    /// Groups the rows of dt by site, counting one exam per row and recording each row's examiner
    /// against that site. It then emits one row per location with its address, exam count and
    /// examiner names.
    /// </summary>
    private TriggerResultSection ProcessPolyContractSummarySection_Locations(DataTable dt, List<PCS_Examiner> examiners,
        IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
    {
        TriggerResultSection ret = new TriggerResultSection();
        ret.Rows = new List<TriggerResultRow>();
        ret.Columns = new string[] { "Address", "Exams", "Examiners" };
        ret.SectionName = "Locations";
        ret.SectionDetails = "";

        List<PCS_Location> locations = new List<PCS_Location>();

        ui.StartTask($"Processing data for {ret.SectionName}", false);
        foreach (DataRow row in dt.Rows)
        {
            // A null key is passed when the row has no SiteKey. The location Find returns is
            // updated in place, and only locations in the list are reported below.
            PCS_Location loc = PCS_Location.Find(row.IsNull("SiteKey") ? null : new PrimaryKey(row, "SiteKey"), locations, row);
            PCS_Examiner ex = PCS_Examiner.Find(row.IsNull("ExaminerKey") ? null : new PrimaryKey(row, "ExaminerKey"), examiners);
            loc.Add(ex);
            loc.ExamCount++;
        }
        foreach (PCS_Location loc in locations)
        {
            // Examiner names are joined with <br/> tags and no leading separator, so two examiners
            // render as "A<br/>B".
            string ex = "";
            bool first = true;
            foreach (PCS_Examiner x in loc.Examiners)
            {
                if (first) first = false;
                else ex += "<br/>";
                ex += x.Name;
            }
            TriggerResultRow resultRow = new TriggerResultRow();
            ret.Rows.Add(resultRow);
            resultRow.Key = loc.Key;
            resultRow.KeyOwner = PrimaryKey.EOwner.eSite;
            resultRow.Fields = new string[] { loc.Address, $"{loc.ExamCount}", ex };
            resultRow.ActionsField = -1;
        }
        return ret;
    }

    /// <summary>
    /// Runs the open-shift check for each division and gathers any non-null results. The static
    /// flag makes an overlapping call log a debug message and return null instead of starting a
    /// second pass. The method also returns null when no division produced a result.
    /// </summary>
    private TriggerResult [] OpenPostsNotifications(IUserInterface ui, Event e,
        TriggerData trigger, HQ.App.Logger logger)
    {
        if (sProcessingOpenPostsNotifications)
        {
            logger.Debug("OpenPostsNotifications in progress");
            return null;
        }
        sProcessingOpenPostsNotifications = true;

        ui.StartTask("Checking for Open Shifts", false);
        logger.Log("Checking for Open Shifts");

        string[] divs = null;
        // GetDivisions returns the keys and fills divs with the names; index i pairs a key with
        // its name.
        PrimaryKey[] divKeys = GetDivisions(out divs);

        // Run a query on each division to see if there are open shifts or availability posts
        List<TriggerResult> ret = new List<TriggerResult>(divKeys.Length);
        for (int i = 0; i < divKeys.Length; i++)
        {
            // Exceptions for one division are logged and swallowed, so the remaining divisions are
            // still processed.
            try
            {
                logger.Log($"Processing {divs[i]}");
                TriggerResult tr = ProcessOpenPostNotifications(divs[i],
                    divKeys[i], ui, e, trigger, logger);
                if (tr != null) ret.Add(tr);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error processing notifications");
            }
        }
        ui.StopTask();

        // The flag is cleared only here, after the loop, so a later call can run again.
        sProcessingOpenPostsNotifications = false;
        if (ret.Count == 0) return null;
        return ret.ToArray();
    }
}
