/*
 * Holds the firearm type, caliber and registration items, all derived from PKListItem, plus a
 * loader for the type and caliber lookup lists. LoadTypes reads every firearmtypes row and, for
 * each one, that type's firearmcalibers rows. It appends Type objects to ioTypes and Size objects,
 * each linked to its Type, to ioSizes. RegEntry is the item FirearmRegistry lists and saves. It
 * keeps its type and caliber as keys and looks up their names by query each time its subitems are
 * refreshed. Property setters set mChanged, which the save logic reads.
 */
using System;
using System.Data;
using System.Collections;

using Devart.Data.MySql;


namespace HQ
{
	public class Firearms
	{
        /// <summary>
        /// Both lists are supplied by the caller and only appended to, never cleared. One caliber
        /// query runs per type, so three types cost four queries in total.
        /// </summary>
        public static void LoadTypes(
            ConnMgr inConnMgr, 
            ArrayList ioTypes, 
            ArrayList ioSizes)
        {
            string sql = "SELECT * FROM firearmtypes";
            Query query = new Query(inConnMgr, sql, "firearmtypes", false);
            DataTable dataTable = query.Run();
            query.Close();

            foreach (DataRow row in dataTable.Rows)
            {
                Type type = new Type(row);
                ioTypes.Add(type);

                sql = "SELECT * FROM firearmcalibers WHERE FK_FirearmTypes=@FK_FirearmTypes";
                query = new Query(inConnMgr, sql, "firearmcalibers", false);
                // Binds the current type's key as @FK_FirearmTypes so that only its calibers are
                // read.
                type.Key.AddWhereParms(query, "@FK_FirearmTypes");
                DataTable dataTable2 = query.Run();
                query.Close();

                foreach (DataRow row2 in dataTable2.Rows)
                {
                    Size sz = new Size(row2, type);
                    ioSizes.Add(sz);
                }
            }
        }

        public class Type : PKListItem
        {
            private string mName;

            /// <summary>
            /// Builds a type from a name alone, with no database row behind it.
            /// </summary>
            public Type(string inName)
                : base(inName)
            {
                mName = inName;
                UpdateItems();
            }

            /// <summary>
            /// Passes the row to the base so that the item carries that row's key; the Descr column
            /// becomes the name.
            /// </summary>
            public Type(DataRow inRow)
                : base(inRow, inRow["Descr"] as string)
            {
                mName = inRow["Descr"] as string;
                UpdateItems();
            }

            /// <summary>
            /// A type fills only the first list column, with no subitems.
            /// </summary>
            public override void UpdateItems()
            {
                //
                // set lv items
                //
                SetItems(mName, null);
            }

            public string Name
            {
                get
                {
                    return mName;
                }

                // Sets the changed flag but does not call UpdateItems, so the list text keeps the
                // old name until UpdateItems runs.
                set
                {
                    mName = value;
                    mChanged = true;
                }
            }

            public override string ToString()
            {
                return mName;
            }
        }

        /// <summary>
        /// A caliber, tied to the Type it was loaded under so that callers can match sizes to a
        /// type.
        /// </summary>
        public class Size : PKListItem
        {
            private string mName;
            private Type mType;

            public Size(string inName, Type inType)
                : base(inName)
            {
                mType = inType;
                mName = inName;
                UpdateItems();
            }

            public Size(DataRow inRow, Type inType)
                : base(inRow, inRow["Descr"] as string)
            {
                mType = inType;
                mName = inRow["Descr"] as string;
                UpdateItems();
            }

            public override void UpdateItems()
            {
                //
                // set lv items
                //
                SetItems(mName, null);
            }

            public string Name
            {
                get
                {
                    return mName;
                }

                set
                {
                    mName = value;
                    mChanged = true;
                }
            }

            public Type Type
            {
                get
                {
                    return mType;
                }
            }

            public override string ToString()
            {
                return mName;
            }
        }

        /// <summary>
        /// A registration row. Description and serial number are held as text, while type and
        /// caliber are held as keys into firearmtypes and firearmcalibers.
        /// </summary>
        public class RegEntry : PKListItem
        {
            protected string mDescr;
            protected string mSerialNumber;
            protected PrimaryKey mType;
            protected PrimaryKey mSize;

            /// <summary>
            /// Reads the two foreign key columns as keys with an unknown owner, then builds the
            /// list text, which already costs two lookup queries.
            /// </summary>
            public RegEntry(ConnMgr inConnMgr, DataRow inRow)
                : base(inRow, inRow["Descr"] as string)
            {
                mDescr = inRow["Descr"] as string;
                mSerialNumber = inRow["SerialNum"] as string;
                mType = new PrimaryKey(inRow, "FK_FirearmTypes", PrimaryKey.EOwner.eUnknown);
                mSize = new PrimaryKey(inRow, "FK_FirearmCalibers", PrimaryKey.EOwner.eUnknown);
                UpdateSubItems(inConnMgr);
            }

            /// <summary>
            /// Creates an entry from values rather than a row, as the edit dialog's result for a
            /// new registration.
            /// </summary>
            public RegEntry(
                ConnMgr inConnMgr, 
                string inDescr, 
                string inSerialNumber, 
                PrimaryKey inType, 
                PrimaryKey inSize)
                : base(inDescr)
            {
                mDescr = inDescr;
                mSerialNumber = inSerialNumber;
                mType = inType;
                mSize = inSize;
                UpdateSubItems(inConnMgr);
            }

            /// <summary>
            /// Looks up the Descr of the type and of the caliber by key, then sets the first column
            /// to the description and the subitems in the order serial number, type, size, matching
            /// the registry's columns. It needs a connection because each call makes two queries.
            /// </summary>
            public void UpdateSubItems(ConnMgr inConnMgr)
            {
                //
                // get the type name
                //
                string typeStr = Query.QuickQuery(inConnMgr, 
                    mType, 
                    "firearmtypes", 
                    "Descr", 
                    (string)null) as string;

                //
                // get the size name
                //
                string sizeStr = Query.QuickQuery(inConnMgr, 
                    mSize, 
                    "firearmcalibers", 
                    "Descr", 
                    (string)null) as string;

                //
                // create the subitem strings
                //
                string[] strs = new string[]
                 {
                     mSerialNumber,
                     typeStr,
                     sizeStr
                 };

                //
                // set lv items
                //
                SetItems(mDescr, strs);
            }

            public string Descr
            {
                get
                {
                    return mDescr;
                }

                set
                {
                    mDescr = value;
                    mChanged = true;
                }
            }

            public string SerialNumber
            {
                get
                {
                    return mSerialNumber;
                }

                set
                {
                    mSerialNumber = value;
                    mChanged = true;
                }
            }

            public PrimaryKey Type
            {
                get
                {
                    return mType;
                }

                // Flags a change only when the new key is != the current one, whereas Descr and
                // SerialNumber flag a change on any assignment. None of these setters refreshes
                // the subitems; FirearmRegistry.DoEdit calls UpdateSubItems afterwards.
                set
                {
                    if (mType != value)
                    {
                        mType = value;
                        mChanged = true;
                    }
                }
            }

            public PrimaryKey Size
            {
                get
                {
                    return mSize;
                }

                set
                {
                    if (mSize != value)
                    {
                        mSize = value;
                        mChanged = true;
                    }
                }
            }
        }
	}
}
