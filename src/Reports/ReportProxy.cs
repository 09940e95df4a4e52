/*
 * Gathers a report description for a separate report server: name, data table, section and object
 * overrides, subreports, header and output options. Only members marked JsonProperty are
 * serialized, and the whole object travels inside a ReportCommand. Each output method sets
 * Destination and its related fields, then calls SendReport. Stream export instead waits for a
 * StreamCommand reported through ReportClient.CommandReceived. The name-keyed collections create
 * missing entries when read, so callers can set overrides without first checking that an entry
 * exists.
 */
using HQ.App;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ.Reports
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ReportProxy : IDisposable
	{
		protected ConnMgr mConnMgr;
		protected CLang mLang;
		[JsonProperty] protected DataTable mDT;
		[JsonProperty] protected Printer mPrinter;
		[JsonProperty] public string mReportName { get; private set; }
		/// <summary>
		/// The division used to choose the header row. When it is null, the connection's division
		/// is used instead.
		/// </summary>
		[JsonProperty] public long? mReportDiv { get; private set; }
		[JsonProperty] SubReportDictionary mSubReports;
		[JsonProperty] ReportSectionColl mSections;
		[JsonProperty] public ReportObjectColl mObjects;
		enum ESource { embedded, file };
		[JsonProperty] ESource Source { get; set; }
		public enum EDest { onscreen, printer, file, stream, email };
		[JsonProperty] public EDest Destination { get; set; }
		[JsonProperty] int PrintCopies { get; set; }
		[JsonProperty] bool PrintCollated { get; set; }
		[JsonProperty] int PrintStartPage { get; set; }
		[JsonProperty] int PrintEndPage { get; set; }
		[JsonProperty] string FilePath { get; set; }
		/// <summary>
		/// Json.NET writes enums as their numeric value by default, so this explicit value is what
		/// goes to the server.
		/// </summary>
		public enum EFormat { ePDF = 5 };
		[JsonProperty] EFormat ExportFormat { get; set; }


		[JsonProperty] public bool UseHeader { get; set; }
		[JsonProperty] public bool LandScape { get; set; }
		[JsonProperty] public bool Duplex { get; set; }
		[JsonProperty] public string ReportTitle { get; set; }
		[JsonProperty] MailMessage Message { get; set; }


		public ReportProxy(string inReportName, ConnMgr inConnMgr, bool inCanRename = true, CLang inLang = null, PrimaryKey inDivision = null)
		{
			mConnMgr = inConnMgr;
			mLang = inLang;
			mReportDiv = inDivision?.Index;
			SetupReportName(inReportName, inCanRename);
		}
		public ReportProxy(string inReportName, DataTable inDT, ConnMgr inConnMgr, bool inCanRename = true, CLang inLang = null, PrimaryKey inDivision = null)
		{
			mConnMgr = inConnMgr;
			mLang = inLang;
			mDT = inDT;
			mReportDiv = inDivision?.Index;
			SetupReportName(inReportName, inCanRename);
		}

		protected void SetupReportName(string inReportName, bool inCanRename)
		{
			if (mLang == null) mLang = CLang.Default;
			// A translation is looked up only for a language other than CLang.DefaultDB and when a
			// connection exists. The translated name then goes through prefixing.
			if (mLang != CLang.DefaultDB && mConnMgr != null)
			{
				CTranslation trans = CTranslator.Translate(mConnMgr, PrimaryKey.EOwner.eReport, inReportName, mLang);
				if (trans != null)
					inReportName = trans.Translation;
			}

			if (inCanRename)
			{
				// Prefixes are normalized: "HQ.Sales" becomes "HQReports.Sales", "AEMonitor.Log"
				// becomes "HQReports.Log", and "Invoice" becomes "HQReports.Invoice". 3 and 10 are
				// the prefix lengths.
				if (inReportName.StartsWith("HQ."))
				{
					inReportName = "HQReports." + inReportName.Substring(3);
				}
				else if (inReportName.StartsWith("AEMonitor."))
				{
					inReportName = "HQReports." + inReportName.Substring(10);
				}
				else if (!inReportName.StartsWith("HQReports."))
				{
					inReportName = "HQReports." + inReportName;
				}
			}
			mReportName = inReportName;
		}

		public void SetDataSource(DataTable inDT)
		{
			mDT = inDT;
		}

		public SubReportDictionary Subreports
		{
			get
			{
				// Subreports created through the indexer share this proxy's connection and
				// language.
				if (mSubReports == null) mSubReports = new SubReportDictionary(mConnMgr, mLang);
				return mSubReports;
			}
		}

		public ReportProxy ReportDefinition
		{
			get { return this; }
		}

		public ReportSectionColl Sections
		{
			get
			{
				if (mSections == null) mSections = new ReportSectionColl();
				return mSections;
			}
		}

		public ReportObjectColl ReportObjects
		{
			get
			{
				if (mObjects == null) mObjects = new ReportObjectColl();
				return mObjects;
			}
		}

		public ReportProxy OpenSubreport(string inSubReportName, DataTable inDT)
		{
			SubReportDictionary subs = Subreports;
			// Subreport names are kept as given, and the language falls back to CLang.Default.
			// Dictionary.Add throws if a subreport with this name already exists.
			ReportProxy ret = new ReportProxy(inSubReportName, inDT, mConnMgr, false);
			subs.Add(inSubReportName, ret);
			return ret;
		}

		public void SuppressSection(string inSection, bool inSuppress = true)
		{
			// A section that does not exist yet is created and then suppressed.
			Sections[inSection].Suppress = inSuppress;
		}

		public class SubReportDictionary : Dictionary<string, ReportProxy>
		{
			ConnMgr mConnMgr;
			CLang mLang;
			public SubReportDictionary()
			{
			}

			public SubReportDictionary(ConnMgr inConnMgr, CLang inLang)
			{
				mConnMgr = inConnMgr;
				mLang = inLang;
			}

			/// <summary>
			/// A missing key creates and stores an unrenamed subreport. This indexer hides the base
			/// one only when accessed through the SubReportDictionary type.
			/// </summary>
			public new ReportProxy this[string inKey]
			{
				get
				{
					if (ContainsKey(inKey)) return base[inKey];
					ReportProxy ret = new ReportProxy(inKey, mConnMgr, false, mLang);
					Add(inKey, ret);
					return ret;
				}
				set { base[inKey] = value; }
			}
		}

		[JsonObject(MemberSerialization.OptIn)]
		public class ReportObject
		{
			public ReportObject(string inName)
			{
				Name = inName;
			}
			[JsonProperty] public string Name { get; set; }
			[JsonProperty] public string Text { get; set; }

			public ReportObject ObjectFormat { get { return this; } }

			[JsonProperty] public bool? EnableSuppress { get; set; }
			[JsonProperty] public int? Width { get; set; }
			[JsonProperty] public int? Height { get; set; }
		}

		public class ReportObjectColl : List<ReportObject>
		{
			public new ReportObject this[string inKey]
			{
				get
				{
					// Returns the first object with this name or appends a new one. The setter
					// appends the value without checking the name.
					var q = this.FirstOrDefault(x => x.Name == inKey);
					if (q != null) return q;
					q = new ReportObject(inKey);
					Add(q);
					return q;

				}
				set { Add(value); }
			}
			public new ReportObject this[int inKey]
			{
				get
				{
					// An index outside the list throws from base; a new entry is created only when
					// the stored item is null.
					var q = base[inKey];
					if (q != null) return q;
					q = new ReportObject("");
					Add(q);
					return q;
				}

				set { base[inKey] = value; }
			}

		}

		[JsonObject(MemberSerialization.OptIn)]
		public class ReportSection
		{
			public ReportSection(string inName)
			{
				Name = inName;
				ReportObjects = new ReportObjectColl();
			}
			[JsonProperty] public string Name { get; set; }
			[JsonProperty] public bool? Suppress { get; set; }
			[JsonProperty] public ReportObjectColl ReportObjects { get; set; }
			public ReportSection SectionFormat { get { return this; } }
			[JsonProperty] public bool? EnableNewPageBefore { get; set; }
		}

		public class ReportSectionColl : List<ReportSection>
		{

			public new ReportSection this[string inKey]
			{
				get
				{
					var q = this.FirstOrDefault(x => x.Name == inKey);
					if (q != null) return q;
					q = new ReportSection(inKey);
					Add(q);
					return q;

				}
				set { Add(value); }
			}
			public new ReportSection this[int inKey]
			{
				get
				{
					var q = base[inKey];
					if (q != null) return q;
					q = new ReportSection("");
					Add(q);
					return q;
				}

				set { base[inKey] = value; }
			}

		}

		public class CReportHeaderInfo
		{
			public string Address { get; set; }
			public string CompanyName { get; set; }
			public byte[] Logo { get; set; }
			public float Width { get; set; }
			public float Height { get; set; }
		}
		/// <summary>
		/// Serialized with the report, so the server receives the header without querying on its
		/// own.
		/// </summary>
		[JsonProperty] CReportHeaderInfo ReportHeaderInfo;

		public CReportHeaderInfo GetReportHeaderInfo()
		{
			// The result is cached, so the query runs at most once per proxy.
			if (ReportHeaderInfo != null) return ReportHeaderInfo;
			CReportHeaderInfo ri = new CReportHeaderInfo();
			if (mConnMgr == null) return ri;
			try
			{
				string qstr = "SELECT * FROM reportheader WHERE FK_Users=@FK_Users OR FK_Divisions=@FK_Divisions   " +
					"OR (FK_Users IS NULL AND FK_Divisions IS NULL) ORDER BY FK_Users ASC, FK_Divisions ASC";
				Query q = new Query(mConnMgr, qstr, "reportheader", false);
				q.AddInputParameter("@FK_Users", mConnMgr.UserKey);
				// The report's own division takes precedence over the connection's division.
				q.AddInputParameter("@FK_Divisions", mReportDiv ?? mConnMgr.GetDivision()?.Index);
				DataTable dt = q.Run();
				q.Close();
				if (dt.Rows.Count == 0) return ri;

				DataRow row = dt.Rows[0];
				DataRow user = null, div = null;

				// Keeps the first row with a user key and the first row with a division key; the
				// first row overall is the fallback.
				foreach (DataRow r in dt.Rows)
				{
					if (!r.IsNull("FK_Users"))
						if (user == null || user.IsNull("FK_Users")) user = r;
					if (!r.IsNull("FK_Divisions"))
						if (div == null || div.IsNull("FK_Divisions")) div = r;
				}

				if (div != null || user != null)
				{
					// The user row wins unless mReportDiv is set and the division row matches it.
					// For example, with rows (user 7, no division) and (no user, division 3):
					// mReportDiv 3 picks the division row, and a null mReportDiv picks the user
					// row.
					if (user != null) row = user;
					if (div != null)
						// ReSharper disable once PossibleInvalidOperationException
						if (mReportDiv == null)
						{
							if (user == null) row = div;
						}
						else if ((long)div["FK_Divisions"] == mReportDiv.Value)
							row = div;
				}

				ri.Address = row["Address"] as string;
				ri.CompanyName = row["CompanyName"] as string;
				ri.Logo = (byte[])row["Logo"];
				ri.Width = (float)row["LogoWidth"];
				ri.Height = (float)row["LogoHeight"];
			}
			catch
			{
			}
			// Whatever was filled before any exception is cached, so a failed lookup is not
			// retried.
			ReportHeaderInfo = ri;
			return ri;
		}

		public void SetupReportHeader()
		{
			try
			{
				var ni = GetReportHeaderInfo();
				if (ni == null) return;
				DataTable dt = new DataTable("header");
				// Column types come from the values' runtime types. A null company name, logo or
				// address throws, and the catch then leaves no header subreport.
				dt.Columns.Add("CompanyName", ni.CompanyName.GetType());
				dt.Columns.Add("Logo", ni.Logo.GetType());
				dt.Columns.Add("Address", ni.Address.GetType());
				DataRow drow = dt.NewRow();
				drow["Logo"] = ni.Logo;
				drow["Address"] = ni.Address;
				drow["CompanyName"] = ni.CompanyName;
				dt.Rows.Add(drow);

				ReportProxy rpt = OpenSubreport("ReportHeader.rpt", dt);
				if (rpt == null) return;
				// Multiplies by 1440 and truncates. For example, a width of 1.5 gives 2160.
				int lw = (int)(ni.Width * 1440.0f);
				int lh = (int)(ni.Height * 1440.0f);
				// Section3 and LogoObject are created if absent, so the width and height overrides
				// are always recorded.
				ReportSection sc = rpt.ReportDefinition.Sections["Section3"];
				if (sc == null) return;
				ReportObject ro = sc.ReportObjects["LogoObject"];
				if (ro == null) return;
				ro.Width = lw;
				ro.Height = lh;
			}
			catch
			{
			}
		}

		protected void SendReport(IResponseHandler inResponseHandler = null)
		{
			if (UseHeader)
				// if header wasnt setup - throw a light weight call to load header so that ReportServer always gets it...
				if (ReportHeaderInfo == null) GetReportHeaderInfo();

			var client = ReportClient.GlobalClient(mConnMgr);
			// A null Writer means no connection was established.
			if (client == null || client.Writer == null)
			{
				MessageBox.Show(ReportsLocalization.s_RSNoConnMsg, ReportsLocalization.s_RSError, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (inResponseHandler != null)
				inResponseHandler.Setup(client);
			ReportCommand command = new ReportCommand(this);
			client.Send(command);
		}

		protected void LoadReportFromFile()
		{
		}

		public void Close()
		{
		}

		public void Dispose()
		{
		}

		public void PrintToPrinter(int copies, bool collated, int startPage, int endPage)
		{
			PrintCopies = copies;
			PrintCollated = collated;
			PrintStartPage = startPage;
			PrintEndPage = endPage;
			Destination = EDest.printer;
			SendReport();
		}

		public void EmailReport(MailMessage inMsg)
		{
			Destination = EDest.email;
			Message = inMsg;
			SendReport();
		}

		public void DisplayReport(string inWidowTitle)
		{
			// A title set earlier is kept; the window title is only a default.
			if (ReportTitle == null)
				ReportTitle = inWidowTitle;
			Destination = EDest.onscreen;
			SendReport();
		}

		/// <summary>
		/// Runs on the task's thread. It spins with Thread.Yield until the handler sees a
		/// StreamCommand, and it has no timeout.
		/// </summary>
		protected Stream RunExportToStream()
		{
			StreamReponseHandler s = new StreamReponseHandler();
			SendReport(s);

			while (!s.HasResult) Thread.Yield();
			s.TearDown();
			return s.Stream;
		}

		public Task<Stream> BeginExportToStream(EFormat inFormat)
		{
			// The format and destination are set before the task starts, since the task serializes
			// this object when sending.
			ExportFormat = inFormat;
			Destination = EDest.stream;
			Task<Stream> _task = new Task<Stream>(RunExportToStream);
			_task.Start();
			return _task;
		}

		public Stream ExportToStream(EFormat inFormat)
		{
			// Result blocks the caller until the server's stream arrives.
			return BeginExportToStream(inFormat).Result;
		}

		public void ExportToDisk(EFormat inFormat, string inPath)
		{
			ExportFormat = inFormat;
			FilePath = inPath;
			Destination = EDest.file;
			SendReport();
		}

		/// <summary>
		/// Only records the printer and destination; nothing is sent until an output method is
		/// called.
		/// </summary>
		public bool SetupPrinter(Printer inPrinter)
		{
			mPrinter = inPrinter;
			Destination = EDest.printer;
			return true;
		}

		protected interface IResponseHandler
		{
			void Setup(ReportClient inClient);
		}

		protected class StreamReponseHandler : IResponseHandler
		{
			public ReportClient Client { get; set; }
			public bool HasResult { get; set; }
			public Stream Stream { get; set; }

			/// <summary>
			/// Accepts any StreamCommand, not one matched by ID, and ignores all other commands.
			/// </summary>
			protected void ResponseHandler(Command inCommand)
			{
				StreamCommand p = inCommand as StreamCommand;
				if (p == null) return;
				Stream = p.Stream;
				HasResult = true;
			}
			void IResponseHandler.Setup(ReportClient inClient)
			{
				Client = inClient;
				// The handler is invoked on ReportClient's response thread.
				Client.CommandReceived += ResponseHandler;
			}

			public void TearDown()
			{
				Client.CommandReceived -= ResponseHandler;
			}
		}
	}


}
