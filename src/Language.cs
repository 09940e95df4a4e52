/*
 * Describes interface languages as CLang values, keeps process-wide defaults for the database,
 * code and UI languages, and caches the language list read from translations_lang.
 * SetupDefaultCulture runs at startup: it installs the internal translator, reads the database
 * culture, then sets the thread culture from the saved user setting, the argument or the current
 * UI culture. GetLanguage resolves a culture code against the cached list by exact code, then by
 * two-letter prefix, then optionally as a new eUnknown entry. Two languages are equal when either
 * their codes or their ELang values match.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace HQ
{
	public class CLang
	{
		public readonly ELang Lang;
		public readonly string Code; // en, es
		public readonly string Name;
		public readonly CultureInfo Culture;

		public static CLang DefaultDB
		{
			get { return sDefLangDB; }
			private set { sDefLangDB = value; }
		}
		/// <summary>
		/// DefaultCode stays English, since nothing in this class reassigns its backing field.
		/// </summary>
		public static CLang DefaultCode
		{
			get
			{
				return sDefLangCode;
			}
		}
		public static CLang Default
		{
			get { return sDefLangUI; }
			set { sDefLangUI = value; }
		}

		/// <summary>
		/// Setup default culture for translated items.
		/// </summary>
		/// <param name="inConnMgr"></param>
		public static void SetupDefaultCulture(ConnMgr inConnMgr, System.Resources.ResourceManager inResourceManager, string? inDefaultCulture = null )
		{
			//For error reporting when no datbase
			CTranslator.sInternalTranslator = new CTranslator(inConnMgr, PrimaryKey.EOwner.eStringLiteral, null);
			CTranslator.sInternalTranslator.ResourceManager = inResourceManager;

			//First get the culture for the database
			Connection Conn = inConnMgr.Connect(inConnMgr.UserListLogin, inConnMgr.UserListPassword, inConnMgr.UserDatabase, false);
			// The database culture is read through a separate user-list connection; if that
			// connection fails, or the setting does not return exactly one row, DefaultDB stays
			// English.
			if (Conn != null && Conn.HasError != true)
			{
				string SQL = "SELECT Value FROM hq WHERE Setting='CULTURE_DATABASE'";
				Query Q = new Query(Conn, SQL, "hq");
				DataTable dt = Q.Run();
				Q.Close();
				if (dt.Rows.Count == 1)
				{
					// Got the culture - use it
					string? langName = dt.Rows[0][0] as string;
					// inCreateIfNotFound is false, so only a code found in the language list,
					// directly or by prefix, can become the database default.
					CLang? lang = GetLanguage(inConnMgr, langName, false);
					if (lang != null)
						sDefLangDB = lang;
				}
			}

			// Fall back to CurrentUICulture
			string? userCulture = inConnMgr.ReadLocalSetting("USER_CULTURE", null);
			// A saved USER_CULTURE overrides the inDefaultCulture argument, and with neither the
			// thread's current UI culture is kept. Example: a saved es-MX sets the thread cultures
			// to es-MX, and the prefix match makes Default Spanish.
			if (userCulture != null)
				inDefaultCulture = userCulture;

			CultureInfo culture = (inDefaultCulture == null) ? Thread.CurrentThread.CurrentUICulture : CultureInfo.CreateSpecificCulture(inDefaultCulture);
			Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;

			CLang? derivedLangCode = GetLanguage(inConnMgr, culture.ToString(), true);
			if (derivedLangCode != null)
				sDefLangUI = derivedLangCode; //In sync or unknown
		}

		public static CLang GetSavedUserCulture(ConnMgr inConnMgr)
		{
			string? userCulture = inConnMgr.ReadLocalSetting("USER_CULTURE", null);
			CultureInfo culture = (userCulture == null) ? Thread.CurrentThread.CurrentUICulture : CultureInfo.CreateSpecificCulture(userCulture);
			return GetLanguage(inConnMgr, culture.ToString(), true) ?? DefaultDB; 
		}

		public static void SaveUserCulture(ConnMgr inConnMgr, CLang? inLang)
		{
			// A null language saves the database default's code.
			inConnMgr.SaveLocalSetting("USER_CULTURE", (inLang == null) ? DefaultDB.Code : inLang.Code);
		}

		public enum ELang
		{
			/// <summary>
			/// These numbers are stored in the LangCode column of translations_lang, so existing
			/// values must keep their meaning.
			/// </summary>
			eUnknown=-1,
			//Fixed. Do not add or change
			eEnglish=0,
			eSpanish=1,
			//Extended languages are not included, e.g. es-mx es-vz
		}

		public CLang( CultureInfo inCulture )
		{
			Lang = ELang.eUnknown;
			Code = inCulture.ToString();
			Name = inCulture.DisplayName;
			Culture = inCulture;
		}

		public CLang( ELang inLang, string inCode, string inName)
		{
			Lang = inLang;
			Code = inCode;
			Name = inName;
			Culture = CultureInfo.CreateSpecificCulture(inCode);
		}

		public CLang(ELang inLang, string inCode, CultureInfo inCulture)
		{
			Lang = inLang;
			Code = inCode;
			Name = inCulture.DisplayName;
			Culture = inCulture;
		}

		/// <summary>
		/// Matching on Lang as well as Code makes English equal to any entry whose Lang is
		/// eEnglish; any two eUnknown languages also compare equal, since both carry -1.
		/// </summary>
		public static bool operator ==(CLang obj1, CLang obj2)
		{
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(obj1, obj2))
			{
				return true;
			}

			// If one is null, but not both, return false.
			if (((object)obj1 == null) || ((object)obj2 == null))
			{
				return false;
			}

			// Return true if the codes compare:
			if (obj1.Code == obj2.Code)
				return true;

			// Return true if the prefixes compare
			if (obj1.Lang == obj2.Lang)
				return true;

			return false;
		}

		public static bool operator !=(CLang obj1, CLang obj2)
		{
			return !(obj1 == obj2);
		}

		public static readonly CLang English = new CLang( ELang.eEnglish, "en", "English" );
		public static readonly CLang Spanish = new CLang( ELang.eSpanish, "es", "Spanish" );

		private static CLang sDefLangDB = English;
		private static CLang sDefLangUI = English;
		private static CLang sDefLangCode = English;
		private static List<CLang>? sLanguages = null;

		public static List< CLang>? GetLanguages(ConnMgr? inConnMgr)
		{
			// The first list produced is cached for the process, and later calls ignore their
			// argument, including a null one.
			if (sLanguages != null)
				return sLanguages;

			// Without a connection the built-in pair is cached, and that list is then also
			// returned to later calls that pass a connection.
			if (inConnMgr == null)
			{
				sLanguages = new List<CLang>();
				sLanguages.Add( English );
				sLanguages.Add( Spanish );
				return sLanguages;
			}

			string SQL = "SELECT * FROM translations_lang WHERE Deprecated=@Deprecated ORDER BY LangCode";
			Query Q;
			if (inConnMgr.ValidatedCredentials)
				Q = new Query(inConnMgr, SQL, "translations_lang");
			else
			{
				//Troubleshooting login does not synchronize strings
				Connection Conn = inConnMgr.Connect(inConnMgr.UserListLogin, inConnMgr.UserListPassword, inConnMgr.UserDatabase, false);
				// A failed connection returns null without caching, so a later call can try again.
				if (Conn == null || Conn.HasError == true)
					return null;
				Q = new Query(Conn, SQL, "translations_lang");
			}
			Q.AddInputParameter("@Deprecated", false);

			DataTable dt = Q.Run();
			Q.Close();

			sLanguages = new List<CLang>();
			if (dt.Rows.Count == 0)
			{
				sLanguages.Add(CLang.English);
				sLanguages.Add(CLang.Spanish);
			}
			else
			{
				foreach (DataRow row in dt.Rows)
				{
					// LangCode is read as a byte. Rows with known codes are replaced by the shared
					// English and Spanish instances, so the static fields and the list entries are
					// the same objects.
					CLang nlang = new CLang((ELang)(byte)row["LangCode"], (row["Code"] as string)!, (row["Name"] as string)!);
					switch (nlang.Lang)
					{
						case ELang.eEnglish:
							nlang = English;
							break;
						case ELang.eSpanish:
							nlang = Spanish;
							break;
					}
					sLanguages.Add( nlang );
				}
			}
			return sLanguages;
		}

		public static CLang GetLanguage( ELang inLang )
		{
			// This call fills the cache with the built-in list if nothing was loaded yet; its
			// result is unused. eUnknown, or any value other than English and Spanish, throws.
			List<CLang>? languages = GetLanguages( null );
			switch (inLang)
			{
				case ELang.eEnglish:
					return English;
				case ELang.eSpanish:
					return Spanish;
			}
			throw new System.Exception($"Language not defined: {inLang}");
		}

		public static CLang? GetLanguage( ConnMgr inConnMgr, string? inCode, bool inCreateIfNotFound = true )
		{
			// Without a reachable database the built-in list is used.
			if (sLanguages == null && GetLanguages(inConnMgr) == null)
				GetLanguages(null);
			foreach (CLang lg in sLanguages!)
				if (lg.Code == inCode)
					return lg;

			// A null code that matched nothing above throws here. The prefix is the first two
			// characters, so es-VE resolves to Spanish when only es is listed.
			if (inCode!.Contains('-'))
			{
				string prefix = inCode.Substring(0, 2);
				foreach (CLang lg in sLanguages!)
					if (lg.Code == prefix)
						return lg;
			}
			if (inCreateIfNotFound == false)
				return null;
			// An unlisted culture is wrapped as eUnknown; CreateSpecificCulture throws for a name
			// it does not recognize.
			CultureInfo culture = CultureInfo.CreateSpecificCulture(inCode);
			CLang lang = new CLang(ELang.eUnknown, inCode, culture);
			return lang;
		}

		public override bool Equals(object? obj)
		{
			//Discussion: == is performed on codes and languages. 
			//Since Lang.Code=='en' has language Lang.Lang==English, return true
			if ((object)this == obj)
				return true;
			// If test is null then return false
			if (obj == null) //using ReferenceEquals() no overloads.
				return false;
			CLang? pkpk = obj as CLang;
			if ((object)pkpk != null)
				return pkpk == this;
			else
				return false;
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}
	}

	/// <summary>
	/// Presents each cached language as a PKListItem whose key is the numeric ELang value, so every
	/// eUnknown language shares key -1; GetLanguages expects CLang.GetLanguages to return a
	/// non-null list.
	/// </summary>
	public class LangItem : PKListItem
	{
		public new static List<LangItem>? GetLanguages(ConnMgr? inConnMgr)
		{
			List<CLang>? langs = CLang.GetLanguages( inConnMgr );

			List<LangItem> l = new List<LangItem>();
			foreach (CLang lang in langs!)
			{
				LangItem item = new LangItem( lang );
				l.Add( item );
			}

			return l;
		}

		public new CLang Lang { get; private set;  } //Overrides base

		public LangItem(CLang inLang) : base(new PrimaryKey((long)inLang.Lang, PrimaryKey.EOwner.eUnknown), inLang.Name)
		{
			Lang = inLang;
		}
	}
}
