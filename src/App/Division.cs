/*
 * Loads the active rows of the divisions table into Division objects and puts them into tool-strip
 * menus, combo boxes or tool-strip combo boxes, preselecting the division reported by the
 * connection. Data flows from LoadDivisions(ConnMgr), which runs the query and builds one Division
 * per row through the DataRow constructor, into a fill overload that appends one item per division
 * and reports the chosen key through an out parameter. When an "All Divisions" entry is added and
 * the current division is flagged CorpHQ, that entry is chosen in place of the division's own
 * item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;


namespace HQ.App
{
    /// <summary>
    /// Fields are written only by the constructors, and the properties are read-only, so a Division
    /// does not change once built.
    /// </summary>
    public class Division
    {
        private PrimaryKey mKey;
        private string mName;
        /// <summary>
        /// Marks the headquarters division, which the fill overloads answer with the All Divisions
        /// entry when there is one.
        /// </summary>
        private bool mCorpHQ;

        public enum EBillingOptions
        {
            eNone,
            eNoBilling,
            eReportOnly,
        }

        public enum EPayrollOptions
        {
            eNone,
            eNoPayroll,
            eReportOnly,
        }

        public PrimaryKey Key
        {
            get
            {
                return mKey;
            }
        }

        public string Name
        {
            get
            {
                return mName;
            }
        }

        public bool CorpHQ
        {
            get
            {
                return mCorpHQ;
            }
        }


        /// <summary>
        /// Leaves Key and Name null and CorpHQ false.
        /// </summary>
        public Division()
        {
        }

        public Division(PrimaryKey inKey, string inName, bool inCorpHQ)
        {
            mKey = inKey;
            mName = inName;
            mCorpHQ = inCorpHQ;
        }

        /// <summary>
        /// Expects a row holding the key columns plus Name and CorpHQ, as both SELECTs here return;
        /// the as-cast turns a DBNull name into null instead of throwing.
        /// </summary>
        public Division(DataRow inRow)
        {
            mKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
            mName = inRow["Name"] as string;
            mCorpHQ = Query.ExtractBool(inRow, "CorpHQ", false);
        }

        /// <summary>
        /// Only active rows, ordered by name, so the list order is the order in which items appear
        /// in any control filled from it.
        /// </summary>
        public static List<Division> LoadDivisions(ConnMgr inConnMgr)
        {
            string lSQL = "SELECT PK_Index, Name, CorpHQ FROM divisions WHERE Active=@Active ORDER BY Name";

            Query lQuery = new Query(inConnMgr, lSQL, "divisions", false);

            lQuery.AddInputParameter("@Active", true);

            DataTable lTable = lQuery.Run();

            // The query is closed before the rows are read; the DataTable already holds them in
            // memory.
            lQuery.Close();

            List<Division> lList = new List<Division>(lTable.Rows.Count);

            foreach (DataRow lRow in lTable.Rows)
            {
                lList.Add(new Division(lRow));
            }

            return lList;
        }

        public static List<Division> LoadDivisionsForCurrentUser(ConnMgr inConnMgr)
        {
            string lSQL = "SELECT PK_Index, Name, CorpHQ FROM divisions WHERE Active=@Active AND PK_Index IN " + PrimaryKey.BuildList(inConnMgr.GetAllDivisionsForCurrentUser(), false) + " ORDER BY Name";
            
            Query lQuery = new Query(inConnMgr, lSQL, "divisions", false);

            lQuery.AddInputParameter("@Active", true);

            DataTable lTable = lQuery.Run();

            lQuery.Close();

            List<Division> lList = new List<Division>(lTable.Rows.Count);

            foreach (DataRow lRow in lTable.Rows)
            {
                lList.Add(new Division(lRow));
            }

            return lList;
        }

        /// <summary>
        /// Passes the button's DropDownItems on, so buttons and menu items share one fill routine.
        /// </summary>
        public static void LoadDivisions(ConnMgr inConnMgr, List<Division> inList, ToolStripDropDownButton inControl, bool inAllowAllOption, EventHandler inHandler, out PrimaryKey outSelDivision, bool inCheckDefaultItem)
        {
            LoadDivisions(inConnMgr, inList, inControl.DropDownItems, inAllowAllOption, inHandler, out outSelDivision, inCheckDefaultItem);
        }

        public static void LoadDivisions(ConnMgr inConnMgr, List<Division> inList, ToolStripMenuItem inControl, bool inAllowAllOption, EventHandler inHandler, out PrimaryKey outSelDivision, bool inCheckDefaultItem)
        {
            LoadDivisions(inConnMgr, inList, inControl.DropDownItems, inAllowAllOption, inHandler, out outSelDivision, inCheckDefaultItem);
        }

        /// <summary>
        /// Appends to the collection without clearing it. Example: current division K, list [A, H]
        /// where H has key K and CorpHQ set, All allowed: items become All, separator, A, H; H
        /// matches, so All is picked and outSelDivision is null. Without the All option H is picked
        /// and the out key is K. With no match nothing is checked and the out key also stays null.
        /// </summary>
        public static void LoadDivisions(ConnMgr inConnMgr, List<Division> inList, ToolStripItemCollection inCollection, bool inAllowAllOption, EventHandler inHandler, out PrimaryKey outSelDivision, bool inCheckDefaultItem)
        {
            outSelDivision = null;

            NORDADEXMenuItem lPKDivisionToSelect = null;

            NORDADEXMenuItem lPKAllOption = null;

            PrimaryKey lDivision = inConnMgr.GetDivision();

            if (inAllowAllOption)
            {
                lPKAllOption = new NORDADEXMenuItem(null, "All Divisions", inHandler);

                inCollection.Add(lPKAllOption);

                ToolStripSeparator lSep = new ToolStripSeparator();

                inCollection.Add(lSep);
            }

            foreach (Division lDiv in inList)
            {
                NORDADEXMenuItem lItem = new NORDADEXMenuItem(lDiv.Key, lDiv.Name, inHandler);

                inCollection.Add(lItem);

                // The null test keeps the first match; later items with the same key are added but
                // never picked.
                if (lPKDivisionToSelect == null && lItem.Key == lDivision)
                {
                    if (lDiv.CorpHQ && lPKAllOption != null)
                    {
                        lPKDivisionToSelect = lPKAllOption;
                    }
                    else
                    {
                        lPKDivisionToSelect = lItem;
                    }
                }
            }

            // select current division
            if (lPKDivisionToSelect != null)
            {
                // The key is reported whether or not the item is checked.
                if (inCheckDefaultItem)
                    lPKDivisionToSelect.Checked = true;
                outSelDivision = lPKDivisionToSelect.Key;
            }
        }

        /// <summary>
        /// Loads every active division, fills the control with the default item checked, and
        /// returns the list for the caller to keep.
        /// </summary>
        public static List<Division> LoadDivisions(ConnMgr inConnMgr, ToolStripDropDownButton inControl, bool inAllowAllOption, EventHandler inHandler, out PrimaryKey outSelDivision)
        {
            List<Division> lList = Division.LoadDivisions(inConnMgr);

            LoadDivisions(inConnMgr, lList, inControl, inAllowAllOption, inHandler, out outSelDivision, true);

            return lList;
        }

        // ComboBox versions

        public static void LoadDivisions(ConnMgr inConnMgr, List<Division> inList, ComboBox inCollection, bool inAllowAllOption, out PrimaryKey outSelDivision, bool inCheckDefaultItem)
        {
            // Same selection rules as the menu version, but with no separator and an
            // angle-bracketed label. Only the item's Checked flag and the out key are set; the
            // combo box's own selected item is left as it was.
            outSelDivision = null;

            PKListItem lPKDivisionToSelect = null;

            PKListItem lPKAllOption = null;

            PrimaryKey lDivision = inConnMgr.GetDivision();

            if (inAllowAllOption)
            {
                // Casting null to PrimaryKey picks the PKListItem constructor that takes a key.
                lPKAllOption = new PKListItem((PrimaryKey)null, "<All Divisions>");

                inCollection.Items.Add(lPKAllOption);
            }

            foreach (Division lDiv in inList)
            {
                PKListItem lItem = new PKListItem(lDiv.Key, lDiv.Name);

                inCollection.Items.Add(lItem);

                if (lPKDivisionToSelect == null && lItem.Key == lDivision)
                {
                    if (lDiv.CorpHQ && lPKAllOption != null)
                    {
                        lPKDivisionToSelect = lPKAllOption;
                    }
                    else
                    {
                        lPKDivisionToSelect = lItem;
                    }
                }
            }

            // select current division
            if (lPKDivisionToSelect != null)
            {
                if (inCheckDefaultItem)
                    lPKDivisionToSelect.Checked = true;
                outSelDivision = lPKDivisionToSelect.Key;
            }
        }

        /// <summary>
        /// Loads all active divisions into the combo box with the default item checked.
        /// </summary>
        public static List<Division> LoadDivisions(ConnMgr inConnMgr, ComboBox inControl, bool inAllowAllOption, out PrimaryKey outSelDivision)
        {
            List<Division> lList = Division.LoadDivisions(inConnMgr);

            LoadDivisions(inConnMgr, lList, inControl, inAllowAllOption, out outSelDivision, true);

            return lList;
        }

        // ToolStripComboBox version

        public static void LoadDivisions(ConnMgr inConnMgr, List<Division> inList, ToolStripComboBox inCollection, bool inAllowAllOption, out PrimaryKey outSelDivision, bool inCheckDefaultItem)
        {
            // Same steps and selection rules as the ComboBox version, applied to a tool-strip
            // combo box.
            outSelDivision = null;

            PKListItem lPKDivisionToSelect = null;

            PKListItem lPKAllOption = null;

            PrimaryKey lDivision = inConnMgr.GetDivision();

            if (inAllowAllOption)
            {
                lPKAllOption = new PKListItem((PrimaryKey)null, "<All Divisions>");

                inCollection.Items.Add(lPKAllOption);
            }

            foreach (Division lDiv in inList)
            {
                PKListItem lItem = new PKListItem(lDiv.Key, lDiv.Name);

                inCollection.Items.Add(lItem);

                if (lPKDivisionToSelect == null && lItem.Key == lDivision)
                {
                    if (lDiv.CorpHQ && lPKAllOption != null)
                    {
                        lPKDivisionToSelect = lPKAllOption;
                    }
                    else
                    {
                        lPKDivisionToSelect = lItem;
                    }
                }
            }

            // select current division
            if (lPKDivisionToSelect != null)
            {
                if (inCheckDefaultItem)
                    lPKDivisionToSelect.Checked = true;
                outSelDivision = lPKDivisionToSelect.Key;
            }
        }

        /// <summary>
        /// Loads all active divisions into the tool-strip combo box with the default item checked.
        /// </summary>
        public static List<Division> LoadDivisions(ConnMgr inConnMgr, ToolStripComboBox inControl, bool inAllowAllOption, out PrimaryKey outSelDivision)
        {
            List<Division> lList = Division.LoadDivisions(inConnMgr);

            LoadDivisions(inConnMgr, lList, inControl, inAllowAllOption, out outSelDivision, true);

            return lList;
        }
    }
}
