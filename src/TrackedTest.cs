/*
 * Represents one row of a test-tracking list, filled from a DataRow of tracker data. UpdateGeneral
 * copies keys, names, flags, authorization type, schedule, due date and status. UpdateNotes stages
 * the latest note, and UpdateItems turns all fields into column text, an icon index and a
 * background colour. UpdateFlags and UpdateRef change a field, redraw the row, then write the
 * value to tracker_tests using this item's key. Assign writes the assigned user without redrawing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using HQ.Sales;

namespace HQ
{
	public class TrackedTest : PKListItem
	{
		/// <summary>
		/// Each value is cast to int and used as ImageIndex, so member order sets the index.
		/// eBadgingGrey has the same value as eBadging.
		/// </summary>
		public enum EIcons { eError = 0, eUser, eClient, eDate, eTask, eLock, eBadging, ePolygraph, eContract, eComplete, eFailed, eStar, eCancelled, ePolygraphGrey, eBadgingGrey = eBadging }

		private ConnMgr mConnMgr;
		public PrimaryKey Division;
		public string UserRef;
		public PrimaryKey PersonKey;
		/// <summary>
		/// Formats as "Last, First". With no person both parts are null and the result is ", ",
		/// never null.
		/// </summary>
		public string PersonName
		{
			get { return string.Format("{0}, {1}", PersonLN, PersonFN); }
		}
		public string PersonFN, PersonLN;
		/// <summary>
		/// Records which column supplied ExaminerKey_TypeLink: eUser for HQExaminerKey, eContact
		/// for EmpExaminerKey, otherwise eUnknown.
		/// </summary>
		public PrimaryKey.EOwner ExaminerType;
		public PrimaryKey ExaminerKey_TypeLink;
		public PrimaryKey ExaminerKey;
		public string ExaminerName;
		public PrimaryKey AssignedUserKey;
		public string AssignedUserName;
		public PrimaryKey ClientKey;
		public string ClientName;
		public string ClientPrefix;
		public PrimaryKey LocationKey;
		public string LocationName;
		private List<Badges.ALFlags> mALFlags;
		public bool FlagError;
		public uint Flags;
		private string FlagText;
		public CLang Lang;
		public PrimaryKey.EOwner AuthOwner;
		public PrimaryKey AuthKey;
		public PrimaryKey TestTypeKey;
		public string TestTypeName;
		public PrimaryKey TestSeriesKey;
		public PrimaryKey ScheduleKey;
		public DateTime? ScheduleDateTime;
		public DateTime? DueDate;
		public string LastNote;
		private bool mConvertNotes;
		private Notes.EPriority mNotePri;
		public Tests.ETrackedTestStatus Status;

		/// <summary>
		/// mALFlags must be assigned before UpdateGeneral, because computing the flag text reads
		/// it.
		/// </summary>
		public TrackedTest(ConnMgr inConnMgr, DataRow inRow, List<Badges.ALFlags> inFlags)
			: base(inRow)
		{
			mConnMgr = inConnMgr;
			mALFlags = inFlags;
			UpdateGeneral(inRow);
		}

		public void UpdateGeneral(DataRow inRow)
		{
			//	Division
			if (!inRow.IsNull("FK_Divisions"))
				Division = new PrimaryKey(inRow, "FK_Divisions");
			else
				Division = null;

			//	Important
			if (!inRow.IsNull("UserRef"))
				UserRef = inRow["UserRef"] as string;
			else
				UserRef = null;
			if (!inRow.IsNull("PersonKey"))
			{
				PersonKey = new PrimaryKey(inRow, "PersonKey");
				PersonFN = inRow["FirstName"] as string;
				PersonLN = inRow["LastName"] as string;
			}
			else
			{
				PersonKey = null;
				PersonFN = PersonLN = null;
			}
			if (!inRow.IsNull("FK_Examiners"))
				ExaminerKey = new PrimaryKey(inRow, "FK_Examiners");
			else
				ExaminerKey = null;
			// The HQ examiner wins when both columns are present. The Emp examiner is shown as
			// "First Last", unlike PersonName.
			if (!inRow.IsNull("HQExaminerKey"))
			{
				ExaminerType = PrimaryKey.EOwner.eUser;
				ExaminerKey_TypeLink = new PrimaryKey(inRow, "HQExaminerKey");
				ExaminerName = inRow["HQExaminerName"] as string;
			}
			else if (!inRow.IsNull("EmpExaminerKey"))
			{
				ExaminerType = PrimaryKey.EOwner.eContact;
				ExaminerKey_TypeLink = new PrimaryKey(inRow, "EmpExaminerKey");
				ExaminerName = string.Format("{0} {1}", inRow["EmpExaminerFName"], inRow["EmpExaminerLName"]);
			}
			else
			{
				ExaminerType = PrimaryKey.EOwner.eUnknown;
				ExaminerKey_TypeLink = null;
				ExaminerName = null;
			}
			if (!inRow.IsNull("AssignedUserKey"))
			{
				AssignedUserKey = new PrimaryKey(inRow, "AssignedUserKey");
				AssignedUserName = inRow["AssignedUserName"] as string;
			}
			else
			{
				AssignedUserKey = null;
				AssignedUserName = null;
			}
			if (!inRow.IsNull("ClientKey"))
			{
				ClientKey = new PrimaryKey(inRow, "ClientKey");
				ClientName = inRow["ClientName"] as string;
				ClientPrefix = inRow["ClientPrefix"] as string;
			}
			else
			{
				ClientKey = null;
				ClientName = null;
				ClientPrefix = null;
			}
			if (!inRow.IsNull("LocationKey"))
			{
				LocationKey = new PrimaryKey(inRow, "LocationKey");
				LocationName = inRow["LocationName"] as string;
			}
			else
			{
				LocationKey = null;
				LocationName = null;
			}
			// ALFlags, Lang, AuthOwner and Status are read without null checks, so the row must
			// carry values for them. ALFlags is read as a 64-bit integer and narrowed to uint.
			Flags = (uint)(Int64)inRow["ALFlags"];
			// FlagError is set through a ref parameter here and later forces the error icon regardless
			// of status or due date.
			FlagText = Badges.ALFlags.ComputeFlagText(Flags, mALFlags, ref FlagError);
			Lang = CLang.GetLanguage((CLang.ELang)((int)inRow["Lang"]));

			//	Authorization information
			AuthOwner = (PrimaryKey.EOwner)((int)inRow["AuthOwner"]);
			// AuthOwner picks which column set holds the authorization key and type name. Any
			// other owner clears the type fields.
			switch (AuthOwner)
			{
				case PrimaryKey.EOwner.eBadgeAuth:
					AuthKey = new PrimaryKey(inRow, "BadgeAuthKey");
					TestTypeKey = new PrimaryKey(inRow, "BadgeTypeKey");
					TestTypeName = inRow["BadgeType"] as string;
					break;
				case PrimaryKey.EOwner.ePolyAuth:
					AuthKey = new PrimaryKey(inRow, "PolyAuthKey");
					TestTypeKey = new PrimaryKey(inRow, "PolyTypeKey");
					TestTypeName = inRow["PolyType"] as string;
					break;
				default:
					TestTypeKey = null;
					TestTypeName = null;
					break;
			}
			// Only assigned when present. Whether it is null chooses the grey or coloured icon in
			// UpdateItems.
			if (!inRow.IsNull("FK_TestSeries"))
				TestSeriesKey = new PrimaryKey(inRow, "FK_TestSeries");
			if (!inRow.IsNull("FK_Schedule"))
			{
				ScheduleKey = new PrimaryKey(inRow, "FK_Schedule");
				// A schedule time is read only for polygraph authorizations.
				switch (AuthOwner)
				{
					case PrimaryKey.EOwner.ePolyAuth:
						ScheduleDateTime = (DateTime)inRow["PolySchedule"];
						break;
				}
			}
			if (!inRow.IsNull("CLDueDate"))
				DueDate = (DateTime)inRow["CLDueDate"];
			else
				DueDate = null;
			Status = (Tests.ETrackedTestStatus)((Int16)inRow["Status"]);
		}

		/// <summary>
		/// Low-priority notes (the ones the tracker writes itself) are ignored entirely; otherwise the RTF note is held and
		/// converted to plain text on the next UpdateItems.
		/// </summary>
		public void UpdateNotes(DataRow inRow)
		{
			Notes.EPriority pri = (Notes.EPriority)((byte)inRow["Priority"]);
			if (pri == Notes.EPriority.eLow)
				return;

			LastNote = inRow["Note"] as string;
			mConvertNotes = true;
			mNotePri = pri;
		}

		/// <summary>
		/// The item is redrawn before the database write, so if the write throws the row already
		/// shows the new flags.
		/// </summary>
		public void UpdateFlags(uint inNewFlags)
		{
			Flags = inNewFlags;
			FlagText = Badges.ALFlags.ComputeFlagText(Flags, mALFlags, ref FlagError);
			UpdateItems();

			string sql = "UPDATE tracker_tests SET ALFlags=@ALFlags WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, sql);
			Key.AddWhereParms(nq);
			nq.AddInputParameter("@ALFlags", Flags);
			nq.Run();
			nq.Close();
		}

        public void UpdateRef(string inRef)
        {
			// An empty reference becomes null, so the row shows "" and the column is written as
			// null rather than an empty string.
			if (inRef != null && inRef.Length == 0)
			{
				inRef = null;
            }
			UserRef = inRef;
			UpdateItems();

			string sql = "UPDATE tracker_tests SET UserRef=@UserRef WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, sql);
			Key.AddWhereParms(nq);
			nq.AddInputParameter("@UserRef", UserRef);
			nq.Run();
			nq.Close();
		}

		public override void UpdateItems()
		{
			string _ClientName = ClientName;
			// Shows "Prefix - Name" only when both the client key and prefix exist, e.g. prefix
			// "X1" and name "North" give "X1 - North".
			if (ClientKey != null && ClientPrefix != null)
				_ClientName = string.Format("{0} - {1}", ClientPrefix, ClientName);
			// Converts RTF to plain text at most once per staged note. If conversion throws,
			// LastNote keeps the raw RTF, and the flag is cleared anyway so there is no retry.
			// High-priority notes get a "* " prefix.
			if (mConvertNotes && LastNote != null && TestTracker.sRTFConverter != null)
			{
				try { TestTracker.sRTFConverter.Rtf = LastNote; LastNote = TestTracker.sRTFConverter.Text; }
				catch { }
				mConvertNotes = false;
				if (mNotePri == Notes.EPriority.eHigh)
					LastNote = "* " + LastNote;
			}
			// The order of these strings is the column order of the list; the first column is
			// always empty.
			string[] items = new string[]
				{
					"",
					DueDate?.ToShortDateString() ?? "",
					PersonName == null ? "" : PersonName,
					UserRef == null ? "" : UserRef,
					ScheduleDateTime?.ToShortDateString() ?? "",
					ExaminerName == null ? "" : ExaminerName,
					LocationName == null ? "" : LocationName,
					LastNote == null ? "" : LastNote,
					FlagText == null ? "" : FlagText,
					AssignedUserName == null ? "" : AssignedUserName,
					TestTypeName == null ? "" : TestTypeName,
					_ClientName == null ? "" : _ClientName,
					Lang.Name,
					Tests.Status(Status)
				};
			SetItems(items);

			Color clr = Color.White;
			// Rows assigned to the signed-in user get a yellow background.
			if (mConnMgr.UserKey == AssignedUserKey)
				clr = Color.LightYellow;

				// Later steps override earlier ones: authorization type, then status, then
				// unassigned, then due date, then FlagError.
				EIcons icon = EIcons.eTask;
			switch (AuthOwner)
			{
				case PrimaryKey.EOwner.eBadgeAuth:
						icon =
							TestSeriesKey == null ?
							EIcons.eBadging : EIcons.eBadgingGrey;
					break;
				case PrimaryKey.EOwner.ePolyAuth:
						icon =
							TestSeriesKey == null ?
							EIcons.ePolygraphGrey : EIcons.ePolygraph;
					break;
			}
			switch (Status)
			{
				case Tests.ETrackedTestStatus.eCancelled:
					icon = EIcons.eCancelled;
					clr = Color.LightGray;
					break;
				case Tests.ETrackedTestStatus.eComplete:
					icon = EIcons.eComplete;
					break;
				case Tests.ETrackedTestStatus.eFailed:
					icon = EIcons.eFailed;
					break;
				case Tests.ETrackedTestStatus.eOnHold:
					icon = EIcons.eLock;
					break;
			}
			if (AssignedUserKey == null)
				icon = EIcons.eUser;
			if (DueDate != null)
			{
				// With today as day D: a due date of D or earlier gives the error icon and pink.
				// D+4 gives eDate. D+5 fails the "< D+5" test and keeps the earlier icon.
				if (((DateTime)DueDate).Date <= DateTime.Today)
				{
					icon = EIcons.eError;
					clr = Color.LightPink;
				}
				else if (((DateTime)DueDate).Date < DateTime.Today.AddDays(5))
					icon = EIcons.eDate;
			}
			if (FlagError)
				icon = EIcons.eError;
			this.ImageIndex = (int)icon;
			this.BackColor = clr;
		}

		/// <summary>
		/// Only the field values and the database change here; the row's text, icon and colour stay
		/// as they were until UpdateItems runs.
		/// </summary>
		public void Assign(PrimaryKey inUserKey, string inUserName)
		{
			AssignedUserKey = inUserKey;
			AssignedUserName = inUserName;
			string sql = "UPDATE tracker_tests SET AssignedUser=@AssignedUser WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, sql);
			nq.AddInputParameter("@AssignedUser", AssignedUserKey);
			Key.AddWhereParms(nq);
			nq.Run();
			nq.Close();
		}
	}
}
