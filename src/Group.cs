#region Header
/**************************************************************************************
 Group - Manage a single group

 This class defines a single group.
 ***************************************************************************************/
#endregion

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace HQ
{
	/// <summary>
	/// This class manages a single group.
	/// </summary>
	public partial class Group
	{
		protected ConnMgr mConnMgr;
		public PrimaryKey mGroupKey = null;
		public long mUIRef;
		public PrimaryKey mPrefsKey;
		public Groups.EDBFields mDBFields;
		public List<Groups.Field> mCustomFieldDefs;
		public Groups.EOptions mOptions;
		public string mGroupName;
        public Groups.EEmailOptions mEmailOptions;
        public string mEmailDescr;

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		public Group(ConnMgr inConnMgr, PrimaryKey inGroupKey, long inUIRef,
				Action<Groups.EDBFields, int> setupColumns, 
				Action<Groups.Field> setupField)
		{
			mConnMgr = inConnMgr;
			mGroupKey = inGroupKey;
			mUIRef = inUIRef;
			LoadData(setupColumns, setupField);
		}

        public Size WindowSize { get; set; }
        public Point WindowLocation { get; set; }
        public Int64 SortColumn { get; set; }

		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void LoadData(Action<Groups.EDBFields, int> setupColumns, Action<Groups.Field> setupField)
		{
			//---------------------------------------------------------------------------
			// Figure out what we need to know about this group type.
			//---------------------------------------------------------------------------
			if (mGroupKey == null)
				return;

			// The list is reused across reloads, so it is cleared rather than replaced to keep
			// existing references to it valid.
			if (mCustomFieldDefs == null)
				mCustomFieldDefs = new List<Groups.Field>();
			else
				mCustomFieldDefs.Clear();

			string sql  = "SELECT Name, Options, EmailOptions, EmailDescr, empgroupprefs.PK_Index AS PrefsKey,";
			       sql += "empgroupprefs.DisplayFields, empgroupprefs.SortColumn, ColumnOrder, ColumnSizes, WindowSize,";
				   sql += " WindowLoc,empgroups.DisplayFields AS LegacyDisplayFields, ";
				   sql += "empgroups.SortColumn AS LegacySortColumn ";
			       sql += "FROM empgroups ";
				   // The LEFT JOIN keeps the group row even when this user has no saved
				   // preferences for this UIRef; the preference columns then come back null.
				   sql += "LEFT JOIN empgroupprefs ON empgroupprefs.FK_Groups=empgroups.PK_Index ";
				   sql += "AND empgroupprefs.FK_User=@FK_User AND empgroupprefs.UIRef=@UIRef ";
			       sql += "WHERE empgroups." + PrimaryKey.WhereClause;

			Query query = new Query(mConnMgr, sql, "empgroups", false);
			mGroupKey.AddWhereParms(query);
			mConnMgr.UserKey.AddWhereParms(query, "@FK_User");
			query.AddInputParameter("@UIRef", mUIRef);
			var fields = query.Run();
			query.Close();

			// An unknown group key leaves every field at its default and no columns are set up.
			if (fields.Rows.Count == 0) 
			{ 
				return;
			}
            
			DataRow row = fields.Rows[0];
			if (!row.IsNull("PrefsKey"))
				mPrefsKey = new PrimaryKey(row, "PrefsKey", PrimaryKey.EOwner.eUnknown);

            char[] trimChars = new char[] { ',' };
			if (!row.IsNull("WindowSize"))
			{
				// WindowSize and WindowLoc are stored as "x,y" text, e.g. "800,600" gives
				// Size(800, 600); a value without a comma throws on the second index.
				string[] sizes = (row["WindowSize"] as string).Split(trimChars);
				WindowSize = new Size(int.Parse(sizes[0]), int.Parse(sizes[1]));
			}
			if (!row.IsNull("WindowLoc"))
			{
				string[] locs = (row["WindowLoc"] as string).Split(trimChars);
				WindowLocation = new Point(int.Parse(locs[0]), int.Parse(locs[1]));
			}
			mOptions = (Groups.EOptions)(int)row["Options"];
            mGroupName = row["Name"] as string;
			mDBFields = Groups.EDBFields.eNone;
            mEmailOptions = (Groups.EEmailOptions)(int)row["EmailOptions"];
            mEmailDescr = row["EmailDescr"] as string;

			//---------------------------------------------------------------------------
			// Figure out what fields to display in this type of group
			//---------------------------------------------------------------------------
			sql = "SELECT * FROM empgroupfields WHERE FK_Groups=@FK_Groups ORDER BY Ordinal";

			query = new Query(mConnMgr, sql, "empgroupfields", false);
			query.AddInputParameter("@FK_Groups", mGroupKey);
			fields = query.Run();
			query.Close();

			//---------------------------------------------------------------------------
			// Tag each row with whether it is used in this group (custom fields can be in
			// more than one group)
			//---------------------------------------------------------------------------
			fields.Columns.Add("Used", typeof(bool));
			
			// Column descriptions are in a flag that can be combined. Process them with
			// a bit mask( remFields) so that we can setup the groups information even if the
			// flags only show up in one set of columns.

			Groups.EDBFields remFields = Groups.EDBFields.eNone;
			// Calls setupColumns at most once per flag: the bit is cleared from remFields after
			// the first call, so a flag named in the saved column order is not set up again by the
			// sweep below.
			Action<Groups.EDBFields, int> setupDBField = 
					new Action<Groups.EDBFields, int>((dbfield, size) => 
			{
				if ((remFields & dbfield) != 0)
				{
					setupColumns(dbfield, size);

					// make sure it doesn't get set again.
					remFields &= ~dbfield;
				}
			});

			// A null DisplayFields means no per-user preference row exists, so the group's own
			// settings are used and no saved order or sizes apply.
			if (row.IsNull("DisplayFields"))
			{
				// not upgraded to the user-aware group prefs
				mDBFields = (Groups.EDBFields)(int)row["LegacyDisplayFields"];
				remFields = mDBFields;
			}
			else
			{
				// user aware groups
				mDBFields = (Groups.EDBFields)(int)row["DisplayFields"];
				remFields = mDBFields;
				if (!row.IsNull("SortColumn"))
					SortColumn = (int)row["SortColumn"];

				// Empty pieces become 0, so an empty ColumnOrder yields one entry of 0, which
				// matches no custom field and is skipped.
				Converter<string, int> converter = new Converter<string,int>( (string x) =>
				{
					return x.Length == 0 ? 0 : int.Parse(x);
				});

				string s1 = (row["ColumnOrder"] as string);
				if (s1 == null) { s1 = ""; }
				string s2 = (row["ColumnSizes"] as string);
				if (s2 == null) { s2 = ""; }
				// The two lists are paired by position; ColumnSizes needs at least as many entries
				// as ColumnOrder or indexing it throws.
				var columnOrder = Array.ConvertAll<string, int>(s1.Split(trimChars), converter);
				var columnSizes = Array.ConvertAll<string, int>(s2.Split(trimChars), converter);

				for (int i=0; i<columnOrder.Length; i++)
				{
					var columnID  = columnOrder[i];
					// Negative entries name built-in fields by negated flag value, e.g. -4 means
					// flag 4; positive entries are custom field keys.
					if (columnID < 0)
					{
						// DBField
						var dbField = (Groups.EDBFields)(columnID * -1);
						setupDBField(dbField, columnSizes[i]);
						continue;
					}

					// Custom Field
					foreach (DataRow fieldRow in fields.Rows)
					{
						if (columnID == (int)(Int64)fieldRow["PK_Index"])
						{
							Groups.Field field = new Groups.Field(mConnMgr, fieldRow);

							// set up the default size, which may be overridden by the group
							field.Width = columnSizes[i];

							mCustomFieldDefs.Add(field);
							setupField(field);
							// Marks the row so the final pass does not add this field a second
							// time.
							fieldRow["Used"] = true;  
							break;
						}
					}
				}
			}

			// Any display flags not placed by the saved order are set up here in bit order with
			// size -1; setupDBField ignores bits not in remFields.
			if (remFields != Groups.EDBFields.eNone)
			{
				for (int fieldIdx=0; fieldIdx<31; fieldIdx++)
				{
					var dbField = (Groups.EDBFields)(1 << fieldIdx);
					setupDBField(dbField, -1);
				}
			}

			foreach (DataRow fieldRow in fields.Rows)
			{
				// Fields not named in the saved order are appended after the ordered ones, using
				// the width stored on the field row.
				if (fieldRow.IsNull("Used") || ((bool)fieldRow["Used"] == false) )
				{
					// create a new field object for the group using the data.
					Groups.Field field = new Groups.Field(mConnMgr, fieldRow);

					// set up the default size, which may be overridden by the group
					field.Width = (int)fieldRow["Width"];

					mCustomFieldDefs.Add(field);
					setupField(field);
				}
			}
		}
	}

}
