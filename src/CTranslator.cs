using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Resources;

namespace HQ
{
	/// <summary>
	/// Translates texts. UI literals come from a ResourceManager (TranslateInternal); content
	/// (questions, answers, reports, messages, notification texts) comes from the table
	/// translations, one row per owner, key or text, and language. A row is keyed either by a
	/// record (Owner, OwnerKey and optionally the Field of that record) or by a text (Owner,
	/// TextKey); enum values are texts "EnumType.eValue" of the owner eStringLiteral.
	/// </summary>
	public class CTranslator
	{
		#region Attributes
		private ConnMgr mConnMgr;
		private PrimaryKey.EOwner mOwner;
		private PrimaryKey mOwnerKey;
		private CLang mLang;

		/// <summary>
		/// The translator for UI literals; its ResourceManager is the default one of TranslateInternal.
		/// </summary>
		public static CTranslator sInternalTranslator { get; set; }

		public ResourceManager ResourceManager { get; set; }
		#endregion

		#region Construction
		public CTranslator(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner)
			: this(inConnMgr, inOwner, (CLang)null)
		{
		}

		public CTranslator(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, CLang inLang)
		{
			mConnMgr = inConnMgr;
			mOwner = inOwner;
			mLang = inLang;
		}

		public CTranslator(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, CLang inLang = null)
			: this(inConnMgr, inOwner, inLang)
		{
			mOwnerKey = inOwnerKey;
		}
		#endregion

		#region Internal (resource) translations
		public static string TranslateInternal(Enum inValue, string inDefault, ResourceManager inRM = null)
		{
			return TranslateInternal(inValue.GetType().Name + "." + inValue.ToString(), inDefault, inRM);
		}

		public static string TranslateInternal<T>(T inValue, string inDefault, ResourceManager inRM = null) where T : Enum => TranslateInternal((Enum)inValue, inDefault, inRM);

		/// <summary>
		/// Looks the key up in inRM (the internal translator's ResourceManager when null) for the
		/// current UI culture; a missing key or resource gives inDefault.
		/// </summary>
		public static string TranslateInternal(string inKey, string inDefault, ResourceManager inRM = null)
		{
			ResourceManager rm = inRM ?? sInternalTranslator?.ResourceManager;
			if (rm == null || inKey == null)
				return inDefault;
			try
			{
				return rm.GetString(inKey, CultureInfo.CurrentUICulture) ?? inDefault;
			}
			catch (MissingManifestResourceException)
			{
				return inDefault;
			}
		}
		#endregion

		#region Database translations
		public static CTranslation Translate(ConnMgr inConnMgr, Enum inValue, CLang inLang, string inDefault)
		{
			return Translate(inConnMgr, PrimaryKey.EOwner.eStringLiteral, inValue.GetType().Name + "." + inValue.ToString(), inLang, inDefault);
		}

		/// <summary>
		/// The translation of a record into inLang; without one, a translation holding inDefault,
		/// or null when inDefault is null.
		/// </summary>
		public static CTranslation Translate(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, CLang inLang, string inDefault = null)
		{
			return Find(inConnMgr, inOwner, inOwnerKey, null, null, inLang, inDefault);
		}

		/// <summary>
		/// The translation of a keyed text into inLang; without one, a translation holding
		/// inDefault, or null when inDefault is null.
		/// </summary>
		public static CTranslation Translate(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, string inKey, CLang inLang, string inDefault = null)
		{
			return Find(inConnMgr, inOwner, null, null, inKey, inLang, inDefault);
		}

		/// <summary>
		/// The translation of inKey for this translator's owner and language (the UI language when
		/// none was given); inDefault when there is none.
		/// </summary>
		public CTranslation Translate(string inKey, string inDefault)
		{
			return Find(mConnMgr, mOwner, null, null, inKey, mLang ?? CLang.Default, inDefault);
		}

		/// <summary>
		/// The translation of a text into inLang, or null.
		/// </summary>
		public CTranslation Translate(CLang inLang, string inText)
		{
			return Find(mConnMgr, mOwner, null, null, inText, inLang, null);
		}

		/// <summary>
		/// The translation of this translator's record into inLang, or null.
		/// </summary>
		public CTranslation Translate(CLang inLang)
		{
			return Find(mConnMgr, mOwner, mOwnerKey, null, null, inLang, null);
		}

		/// <summary>
		/// The translation of a record (or of one field of it) into inLang, or null.
		/// </summary>
		public CTranslation Translate(CLang inLang, PrimaryKey inOwnerKey, string inField = null)
		{
			return Find(mConnMgr, mOwner, inOwnerKey, inField, null, inLang, null);
		}

		/// <summary>
		/// Every translation of a record, in all languages.
		/// </summary>
		public static List<CTranslation> LoadTranslations(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			if (inOwnerKey == null)
				return new List<CTranslation>();
			Query q = new Query(inConnMgr, CTranslation.kSelect + "Owner=@Owner AND OwnerKey=@OwnerKey ORDER BY Lang", CTranslation.kTable);
			q.AddInputParameter("@Owner", (int)inOwner);
			q.AddInputParameter("@OwnerKey", inOwnerKey);
			DataTable dt = q.Run();
			q.Close();

			List<CTranslation> result = new List<CTranslation>();
			foreach (DataRow row in dt.Rows)
				result.Add(new CTranslation(inConnMgr, row));
			return result;
		}

		/// <summary>
		/// Replaces the values of inColumns in every row of inTable (keyed by PK_Index) by their
		/// translation into inLang where the table translations holds one.
		/// </summary>
		public static void TranslateTable(ConnMgr inConnMgr, DataTable inTable, List<string> inColumns, PrimaryKey.EOwner inOwner, CLang inLang)
		{
			if (inTable == null || inLang == null || inTable.Rows.Count == 0)
				return;
			Query q = new Query(inConnMgr, CTranslation.kSelect + "Owner=@Owner AND Lang=@Lang AND OwnerKey IS NOT NULL", CTranslation.kTable);
			q.AddInputParameter("@Owner", (int)inOwner);
			q.AddInputParameter("@Lang", (int)inLang.Lang);
			DataTable dt = q.Run();
			q.Close();
			if (dt.Rows.Count == 0)
				return;

			// A row without a Field translates the first column.
			Dictionary<string, string> texts = new Dictionary<string, string>();
			foreach (DataRow row in dt.Rows)
				texts[(long)row["OwnerKey"] + "|" + ((row["Field"] as string) ?? inColumns[0])] = row["TranslatedText"] as string;

			foreach (DataRow row in inTable.Rows)
			{
				long key = new PrimaryKey(row).Index;
				foreach (string column in inColumns)
				{
					string text;
					if (texts.TryGetValue(key + "|" + column, out text))
						row[column] = text;
				}
			}
		}

		private static CTranslation Find(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inField, string inKey, CLang inLang, string inDefault)
		{
			if (inLang == null)
				inLang = CLang.Default;
			if (inConnMgr != null && (inOwnerKey != null || inKey != null))
			{
				string where = "Owner=@Owner AND Lang=@Lang AND " +
					(inKey != null ? "TextKey=@TextKey" : "OwnerKey=@OwnerKey") +
					(inField != null ? " AND Field=@Field" : inKey == null ? " AND Field IS NULL" : "");
				Query q = new Query(inConnMgr, CTranslation.kSelect + where + " ORDER BY PK_Index", CTranslation.kTable);
				q.AddInputParameter("@Owner", (int)inOwner);
				q.AddInputParameter("@Lang", (int)inLang.Lang);
				if (inKey != null)
					q.AddInputParameter("@TextKey", inKey);
				else
					q.AddInputParameter("@OwnerKey", inOwnerKey);
				if (inField != null)
					q.AddInputParameter("@Field", inField);
				DataTable dt = q.Run();
				q.Close();
				if (dt.Rows.Count > 0)
					return new CTranslation(inConnMgr, dt.Rows[0]);
			}
			if (inDefault == null)
				return null;
			return new CTranslation(inLang, inDefault, inOwner, inOwnerKey, inField, inKey);
		}
		#endregion
	}

	/// <summary>
	/// One text in one language: a row of the table translations, or a default not saved.
	/// </summary>
	public class CTranslation
	{
		internal const string kTable = "translations";
		internal const string kSelect = "SELECT PK_Index, Lang, Owner, OwnerKey, Field, TextKey, TranslatedText FROM translations WHERE ";

		#region Attributes
		private string mTranslation = "";

		public PrimaryKey TranslationKey { get; private set; }
		public CLang Language { get; private set; }
		public PrimaryKey.EOwner Owner { get; private set; }
		public PrimaryKey OwnerKey { get; protected set; }
		public string Field { get; private set; }
		public string Key { get; private set; }
		public bool New { get { return TranslationKey == null; } }
		public bool Changed { get; private set; }
		public bool Deleted { get; set; }

		public string Translation
		{
			get { return mTranslation; }
			set
			{
				if (value != mTranslation)
				{
					mTranslation = value ?? "";
					Changed = true;
				}
			}
		}
		#endregion

		#region Construction
		internal CTranslation(CLang inLang, string inText, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inField, string inKey = null)
		{
			Language = inLang;
			mTranslation = inText ?? "";
			Owner = inOwner;
			OwnerKey = inOwnerKey;
			Field = inField;
			Key = inKey;
		}

		internal CTranslation(ConnMgr inConnMgr, DataRow inRow)
		{
			TranslationKey = new PrimaryKey(inRow);
			Owner = (PrimaryKey.EOwner)(int)inRow["Owner"];
			OwnerKey = inRow.IsNull("OwnerKey") ? null : new PrimaryKey((long)inRow["OwnerKey"], Owner);
			Field = inRow["Field"] as string;
			Key = inRow["TextKey"] as string;
			mTranslation = (inRow["TranslatedText"] as string) ?? "";
			Language = LanguageOf(inConnMgr, (int)inRow["Lang"]);
		}

		private static CLang LanguageOf(ConnMgr inConnMgr, int inLang)
		{
			List<CLang> langs = CLang.GetLanguages(inConnMgr);
			if (langs != null)
			{
				foreach (CLang lang in langs)
				{
					if ((int)lang.Lang == inLang)
						return lang;
				}
			}
			return inLang == (int)CLang.ELang.eSpanish ? CLang.Spanish : CLang.English;
		}
		#endregion

		#region Methods
		public static implicit operator string(CTranslation inTranslation)
		{
			return inTranslation?.Translation;
		}

		public override string ToString()
		{
			return Translation;
		}

		/// <summary>
		/// Writes the translation: a new one is inserted, a changed one updated, a deleted one removed.
		/// </summary>
		public void Save(ConnMgr inConnMgr)
		{
			NonQuery nq;
			if (Deleted)
			{
				if (TranslationKey == null)
					return;
				nq = new NonQuery(inConnMgr, "DELETE FROM translations WHERE " + PrimaryKey.WhereClause);
				TranslationKey.AddWhereParms(nq);
				nq.Run();
				nq.Close();
				TranslationKey = null;
				return;
			}
			if (TranslationKey == null)
			{
				nq = new NonQuery(inConnMgr, "INSERT translations SET TranslatedText=@TranslatedText, Lang=@Lang, Owner=@Owner, OwnerKey=@OwnerKey, Field=@Field, TextKey=@TextKey");
				nq.AddInputParameter("@Lang", (int)Language.Lang);
				nq.AddInputParameter("@Owner", (int)Owner);
				nq.AddInputParameter("@OwnerKey", OwnerKey);
				nq.AddInputParameter("@Field", Field);
				nq.AddInputParameter("@TextKey", Key);
			}
			else if (Changed)
			{
				nq = new NonQuery(inConnMgr, "UPDATE translations SET TranslatedText=@TranslatedText WHERE " + PrimaryKey.WhereClause);
				TranslationKey.AddWhereParms(nq);
			}
			else
				return;
			nq.AddInputParameter("@TranslatedText", mTranslation);
			PrimaryKey key = nq.Run(kTable);
			nq.Close();
			if (TranslationKey == null)
				TranslationKey = key;
			Changed = false;
		}

		public static List<CTranslation> Clone(List<CTranslation> inList)
		{
			if (inList == null)
				return null;
			List<CTranslation> result = new List<CTranslation>();
			foreach (CTranslation t in inList)
				result.Add((CTranslation)t.MemberwiseClone());
			return result;
		}

		public static CTranslation FindTranslation(List<CTranslation> inList, CLang inLang)
		{
			if (inList == null)
				return null;
			foreach (CTranslation t in inList)
			{
				if (t.Language == inLang)
					return t;
			}
			return null;
		}

		/// <summary>
		/// The list's translation into inLang; a new empty one is added to the list when it has none.
		/// </summary>
		public static CTranslation FindOrCreateTranslation(List<CTranslation> inList, CLang inLang, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			CTranslation t = FindTranslation(inList, inLang);
			if (t == null)
			{
				t = new CNewTranslation(inLang, "", inOwner, inOwnerKey, null);
				inList.Add(t);
			}
			return t;
		}

		public static CTranslation NewTranslation(CLang inLang, string inText, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inField = null)
		{
			return new CNewTranslation(inLang, inText, inOwner, inOwnerKey, inField);
		}
		#endregion
	}

	/// <summary>
	/// A translation not saved yet; its record key can be given once the record is saved.
	/// </summary>
	public class CNewTranslation : CTranslation
	{
		public CNewTranslation(CLang inLang, string inText, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inField = null)
			: base(inLang, inText, inOwner, inOwnerKey, inField)
		{
		}

		public new PrimaryKey OwnerKey
		{
			get { return base.OwnerKey; }
			set { base.OwnerKey = value; }
		}
	}
}
