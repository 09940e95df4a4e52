/*
 * Keeps a per-user cache of named settings, loaded once from the settings-table rows whose
 * FK_Users matches the current user. Each setting has a show/hide value and an optional string.
 * Lookups scan the cached list in order and fall back to a default when the name is absent. The
 * first lookup fills the cache, either awaited or by blocking on the same load. SaveSetting
 * updates a cached entry and its row, or inserts a new row and appends it, and expects the cache
 * to have been filled by an earlier GetSetting.
 */
using System.Data;
using System.Windows.Forms;
using System.Collections;
using System.Threading.Tasks;

namespace HQ
{
	/// <summary>
	/// kTBAcctPayroll and kTBPayrollMgr hold the same string, so they read and write one stored
	/// setting.
	/// </summary>
	public class Settings
	{
		public const string kTBEmployees       = "TB EMPLOYEES";
		public const string kTBAppManager      = "TB APP MANAGER";
		public const string kTBAddEmployee     = "TB ADD EMPLOYEE";
		public const string kTBAddApplicant    = "TB ADD APPLICANT";
		public const string kTBQuickApplicant  = "TB QUICK APPLICANT";
		public const string kTBOpenChecklists  = "TB OPEN CHECKLISTS";

		public const string kTBEquipment       = "TB EQUIPMENT";
		public const string kTBVehicleMgr      = "TB VEHICLE MGR";
			
		public const string kTBVerifyEmployee  = "TB VERIFY EMPLOYEE";
		public const string kTBVerifyDL        = "TB VERIFY DL";
		public const string kTBClients         = "TB CLIENTS";
		public const string kTBAddClient       = "TB ADD CLIENT";
		public const string kTBSalesManager    = "TB SALES MANAGER";
		public const string kTBPatronMgr	   = "TB PATRON MANAGER";

		public const string kShowPatron		   = "SHOW PATRON MANAGER";

		public const string kTBBackgrounds     = "TB BACKGROUNDS";
		public const string kTBPayrollHelper   = "TB PAYROLLHELPER";
		public const string kTBAcctPayroll     = "TB PAYROLL";
		public const string kTBAcctBilling     = "TB BILLING";
		public const string kTBInvoiceMgr      = "TB INVOICES";
		public const string kTBPayrollMgr      = "TB PAYROLL";
		public const string kTBTimeClock	   = "TB TIMECLOCK";
		public const string kTBGuardsman       = "TB GUARDSMAN";
		public const string kTBCallCenter      = "TB CALLCENTER";
		public const string kTBPolygraphs      = "TB POLYGRAPHS";
		public const string kTBTestTracker     = "TB TEST TRACKER";
		public const string kTBSatellite       = "TB SATELLITE";
		public const string kTBScheduling      = "TB SCHEDULING";
		public const string kTBAcademy         = "TB ACADEMY";
		public const string kTBBugTracker      = "TB BUGTRACKER";

		public const string kVOIPUserID        = "VOIP USERID";
		public const string kVOIPPassword      = "VOIP PASSWORD";
		public const string kVOIPDefNumber     = "VOIP DEF NUMBER";

		/// <summary>
		/// Static, so it is shared by every caller and never reloaded once filled; null means not
		/// loaded yet.
		/// </summary>
		protected static ArrayList sSettings;

		/// <summary>
		/// eHide is 0, so a cached entry whose Value column is null keeps eHide.
		/// </summary>
		public enum EValue
		{
			eHide = 0,
			eShow,

		}

		protected static async Task LoadSettings(ConnMgr inConnMgr)
		{
			sSettings = new ArrayList();


			string sql = "SELECT * FROM settings WHERE FK_Users=@FK_Users";
			Query q = new Query(inConnMgr, sql, "settings", false);

			// Binds the current user's key to @FK_Users, so only that user's rows load.
			inConnMgr.UserKey.AddWhereParms(q, "@FK_Users");

			DataTable dt = await q.RunAsync();

			q.Close();

			foreach (DataRow dr in dt.Rows)
			{
				SSetting setting = new SSetting();

				// The row's key is kept so SaveSetting can later update exactly this row.
				setting.mKey = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
				setting.mSetting = dr["Setting"] as string;

				if (!dr.IsNull("Value"))
				{
					// Value is unboxed as long, so the column must arrive as Int64; it is then
					// narrowed to int and cast to EValue.
					setting.mValue = (EValue)(int)((long)dr["Value"]);
				}
				setting.mStringValue = dr.IsNull("StringValue") ? null : dr["StringValue"] as string;

				sSettings.Add(setting);
			}
		}
		/// <summary>
		/// The first entry with a matching name wins; a row found with a null Value returns eHide,
		/// not the fixed defaults below.
		/// </summary>
		public static async Task<EValue> GetSetting(ConnMgr inConnMgr, string inSetting)
		{
			if (sSettings == null)
			{
				await LoadSettings(inConnMgr);
			}

			foreach (SSetting setting in sSettings)
			{
				if (setting.mSetting == inSetting)
				{
					return setting.mValue;
				}
			}

			// This settings are defaulted to show
			if (inSetting == kTBEmployees)
			{
				return EValue.eShow;
			}
			if (inSetting == kTBEquipment)
			{
				return EValue.eShow;
			}
			if (inSetting == kTBClients)
			{
				return EValue.eShow;
			}

			// Everything else defaults to hide
			return EValue.eHide;
		}

		/// <summary>
		/// Blocks the calling thread on LoadSettings while the cache is empty, and returns the
		/// caller's default for absent names instead of the fixed list.
		/// </summary>
		public static EValue GetSetting(ConnMgr inConnMgr, string inSetting, EValue inDefValue)
		{
			if (sSettings == null)
			{
				LoadSettings(inConnMgr).GetAwaiter().GetResult();
			}

			foreach (SSetting setting in sSettings)
			{
				if (setting.mSetting == inSetting)
				{
					return setting.mValue;
				}
			}

			return inDefValue;
		}

		/// <summary>
		/// A matching row returns its StringValue even when that is null; only a missing name
		/// yields inDefSetting.
		/// </summary>
		public static string GetSetting(ConnMgr inConnMgr, string inSettings, string inDefSetting)
		{
			if (sSettings == null)
			{
				LoadSettings(inConnMgr).GetAwaiter().GetResult();
			}

			foreach (SSetting setting in sSettings)
			{
				if (setting.mSetting.CompareTo(inSettings) == 0)
				{
					return setting.mStringValue;
				}
			}

			return inDefSetting;
		}

		/// <summary>
		/// Same lookup as the blocking string overload, but it awaits the load instead of blocking.
		/// </summary>
		public static async Task<string> GetSettingAsync(ConnMgr inConnMgr, string inSettings, string inDefSetting)
		{
			if (sSettings == null)
			{
				await LoadSettings(inConnMgr);
			}

			foreach(SSetting setting in sSettings)
			{
				if (setting.mSetting.CompareTo(inSettings) == 0)
				{
					return setting.mStringValue;
				}
			}

			return inDefSetting;
		}

		/// <summary>
		/// One cached row; mKey is the database row key used by updates.
		/// </summary>
		protected class SSetting
		{
			public PrimaryKey mKey;
			public string mSetting;
			public EValue mValue;
			public string mStringValue;
		}

		// If a setting exists in the list, update the database; otherwise, record
		// the value in the database. Update our list of settings accordingly.
		public static async void SaveSetting(ConnMgr inConnMgr, string inSetting, EValue inValue)
		{
			string sql;

			// Requires sSettings to be loaded already; iterating a null list throws.
			foreach (SSetting setting in sSettings)
			{
				if (setting.mSetting == inSetting)
				{
					// An unchanged value returns at once without writing to the database.
					if (setting.mValue == inValue)
					{
						return;
					}
					else
					{
						// The cache is changed before the UPDATE runs; because the method is async
						// void, the caller continues before the write finishes.
						setting.mValue = inValue;

						sql = "UPDATE settings SET Value=@Value WHERE " + PrimaryKey.WhereClause;
						var q = new NonQuery(inConnMgr, sql);

						setting.mKey.AddWhereParms(q);
						q.AddInputParameter("@Value", (long)inValue);

						await q.RunAsync();
						q.Close();
					}
					return;
				}
			}

			SSetting newSetting = new SSetting()
			{
				mSetting = inSetting,
				mValue = inValue
			};
			// The new row's key comes back from RunAsync("settings") and is cached, so later saves
			// of this name update instead of inserting.
			sql = "INSERT settings SET Setting=@Setting,Value=@Value,FK_Users=@FK_Users";
			var q2 = new NonQuery(inConnMgr, sql);

			inConnMgr.UserKey.AddWhereParms(q2, "@FK_Users");
			q2.AddInputParameter("@Value", (long)inValue);
			q2.AddInputParameter("@Setting", inSetting);
			newSetting.mKey = await q2.RunAsync("settings");
			q2.Close();

			sSettings.Add(newSetting);
		}

		public static async void SaveSetting(ConnMgr inConnMgr, string inSetting, string inValue)
		{
			string sql;

			foreach (SSetting setting in sSettings)
			{
				if (setting.mSetting == inSetting)
				{
					// Equal strings skip the write; otherwise the string column is updated the
					// same way as the value overload.
					if (setting.mStringValue.CompareTo(inValue) == 0)
					{
						return;
					}
					else
					{
						setting.mStringValue = inValue;

						sql = "UPDATE settings SET StringValue=@Value WHERE " + PrimaryKey.WhereClause;
						var q = new NonQuery(inConnMgr, sql);

						setting.mKey.AddWhereParms(q);
						q.AddInputParameter("@Value", inValue);

						await q.RunAsync();
						q.Close();
					}
					return;
				}
			}

			SSetting newSetting = new SSetting();
			
			newSetting.mSetting		= inSetting;
			newSetting.mStringValue = inValue;
			// The insert leaves Value unset, so the cached entry keeps mValue at eHide.
			sql = "INSERT settings SET Setting=@Setting,StringValue=@Value,FK_Users=@FK_Users";
			var q2 = new NonQuery(inConnMgr, sql);

			inConnMgr.UserKey.AddWhereParms(q2, "@FK_Users");
			q2.AddInputParameter("@Value", inValue);
			q2.AddInputParameter("@Setting", inSetting);
			newSetting.mKey = await q2.RunAsync("settings");
			q2.Close();

			sSettings.Add(newSetting);
		}
	}
}
