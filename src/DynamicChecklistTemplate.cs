/*
 * Represents one checklist template row and decides which templates apply to an item and when the
 * items made from them fall due. A template is filled by Update, either from a row the caller
 * already has or from a row fetched by key. The public LoadTemplates works in two rounds. First it
 * fetches generic templates (no owner key, owner value 0). Then it walks from the item to related
 * records such as examiner, site, employee, authorization, client, contract and test type,
 * collecting owner/key pairs, and the private LoadTemplates turns those pairs into one OR query
 * whose new results are merged by key. ComputeDueDate picks a base date by DueType through one of
 * the DueDate_ helpers, adds DuePeriod days, raises the result to today and moves weekend dates to
 * a weekday.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace HQ
{
    public class DynamicChecklistTemplate
    {
        #region Enums

        /// <summary>
        /// Due-date rules stored in the DueType column. Update unboxes that column as a byte, so
        /// every value must fit in 0–255. The stored numbers, not the declaration order, identify
        /// each rule, which is why the values have gaps.
        /// </summary>
        public enum EDueType
        {
            eNoDueDate = 0,
            eDueImmediately = 10,
            eDueFromTestDate = 30,
            eDueFromCreationOfItem = 100,
            eDueFromCompletionOfDependent = 110,
            eDueFromDueDateOfDependent = 120,
            eDueFromCompletionOfFirstChecklist = 130,
            eDueFromDueDateOfFirstChecklist = 140,
            /// <summary>
            /// ComputeDueDate has no case for this value, so templates using it get a null due
            /// date.
            /// </summary>
            eDueOnScheduledDate_Deprecated = 150,
            eDueFromScheduledDate = 160,
        }

        /// <summary>
        /// Bit flags read from the ItemType column. The template queries test the eAutomatic bit
        /// with a bitwise AND. A template with both bits set (value 3) is therefore still loaded,
        /// while eInactive (0) or manual-only (2) templates never are.
        /// </summary>
        [Flags]
        public enum EType
        {
            eInactive = 0x00,
            eAutomatic = 0x01,
            eManual = 0x02,
        }

        #endregion //Enums

        #region Properties

        public PrimaryKey Key { get; private set; }
        public string Name { get; private set; }
        public string Descr { get; private set; }
        public EType Type { get; private set; }
        public EDueType DueType { get; private set; }
        /// <summary>
        /// Number of days added to the base date in ComputeDueDate. A negative value moves the date
        /// earlier, but the result is then raised to today. It stays 0 on a new object when the
        /// column is NULL.
        /// </summary>
        public int DuePeriod { get; private set; }
        public PrimaryKey.EOwner ResponsibleParty { get; private set; }
        /// <summary>
        /// Null for templates without a specific owner record. Those are the rows the queries match
        /// with "FK_Owner IS NULL" for an owner type.
        /// </summary>
        public PrimaryKey OwnerKey { get; private set; }
        public PrimaryKey.EOwner Owner { get; private set; }
        /// <summary>
        /// UserKey and DivKey stay null when their columns are NULL. The load queries treat a NULL
        /// user or division as matching every user or division.
        /// </summary>
        public PrimaryKey UserKey { get; private set; }
        public PrimaryKey ExaminerKey { get; private set; }
        public PrimaryKey DivKey { get; private set; }

        #endregion //Properties

        /// <summary>
        /// Builds a template from a row the caller already holds, such as each row returned by the
        /// LoadTemplates queries.
        /// </summary>
        public DynamicChecklistTemplate(DataRow inRow)
        {
            Update(inRow);
        }

        /// <summary>
        /// Key is assigned before any lookup. If no matching row is found, the object keeps the
        /// requested key and every other property stays at its default (Name null, DuePeriod 0).
        /// Passing a prefetched inTemplateDT avoids one database query per template.
        /// </summary>
        public DynamicChecklistTemplate(ConnMgr inConnMgr, PrimaryKey inTemplateKey, DataTable inTemplateDT)
        {
            Key = inTemplateKey;

            if (inTemplateDT == null)
            {
                string q = $"SELECT * FROM checklist_templates WHERE {PrimaryKey.WhereClause}";
                Query iq = new Query(inConnMgr, q, "checklist_templates", false);
                Key.AddWhereParms(iq);

                DataTable dt = iq.Run();
                iq.Close();

                // No row means the template stays mostly empty rather than throwing.
                if (dt.Rows.Count != 0)
                {
                    Update(dt.Rows[0]);
                }
            }
            else
            {
                foreach (DataRow dr in inTemplateDT.Rows)
                {
                    // Unboxing needs PK_Index to be held as a boxed long; any other integer type
                    // throws InvalidCastException.
                    long ck = (long)dr["PK_Index"];

                    if (Key == ck)
                    {
                        Update(dr);
                        // Stops at the first match. Update then replaces Key with the key read
                        // from that row.
                        break;
                    }
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Copies one checklist_templates row into the properties. Guarded nullable columns leave
        /// their property unchanged when NULL, so a fresh object keeps null keys and a zero
        /// DuePeriod. ItemType, DueType, ResponsibleParty and FO_Owner are unboxed directly, so
        /// they must be non-NULL and of exactly the cast type.
        /// </summary>
        protected void Update(DataRow inRow)
        {
            Key = new PrimaryKey(inRow);
            // "as string" turns a DBNull into null instead of throwing.
            Name = inRow["Name"] as string;
            Descr = inRow["Descr"] as string;
            // The value is unboxed to byte first and then converted to the enum. Unboxing a boxed
            // byte straight to an int-based enum would throw.
            Type = (EType)(byte)inRow["ItemType"];
            DueType = (EDueType)(byte)inRow["DueType"];
            if (!inRow.IsNull("DuePeriod")) DuePeriod = (int)inRow["DuePeriod"];
            ResponsibleParty = (PrimaryKey.EOwner)(int)inRow["ResponsibleParty"];
            Owner = (PrimaryKey.EOwner)(int)inRow["FO_Owner"];
            if (!inRow.IsNull("FK_Owner")) OwnerKey = new PrimaryKey(inRow, "FK_Owner");
            if (!inRow.IsNull("FK_Users")) UserKey = new PrimaryKey(inRow, "FK_Users");
            if (!inRow.IsNull("FK_Examiners")) ExaminerKey = new PrimaryKey(inRow, "FK_Examiners");
            if (!inRow.IsNull("FK_Divisions")) DivKey = new PrimaryKey(inRow, "FK_Divisions");
        }




        #region TemplateLoadItem

        private class TemplateLoadItem
        {
            public PrimaryKey Key { get; set; }
            public PrimaryKey.EOwner Owner { get; set; }

            /// <summary>
            /// Appends without checking for duplicates. A repeated pair only repeats an OR term in
            /// the generated SQL.
            /// </summary>
            public static void Add(List<TemplateLoadItem> list, PrimaryKey.EOwner owner, PrimaryKey key)
            {
                TemplateLoadItem item = new TemplateLoadItem
                {
                    Key = key,
                    Owner = owner
                };

                list.Add(item);
            }
        }

        #endregion




        #region LoadTemplates

        /// <summary>
        /// Load all templates that could potentially be used for the dependent item
        /// that the supplied item is a dependency for
        /// </summary>
        public static async Task<List<DynamicChecklistTemplate>> LoadTemplatesForDependentItem(ConnMgr inConnMgr, PrimaryKey inBaseItem)
        {
            // Reads the checklist row of the base item: which record it belongs to, its status,
            // and the template it came from.
            string baseq = $"SELECT FO_Item, FK_Item, Status, FK_CLTemplate FROM checklist WHERE {PrimaryKey.WhereClause}";
            Query q = new Query(inConnMgr, baseq, "checklist", false);
            inBaseItem.AddWhereParms(q);
            DataTable dt = await q.RunAsync();
            q.Close();
            // Returns null, not an empty list, when the base item does not exist, so callers must
            // handle both results.
            if (dt.Rows.Count == 0) return null;

            DataRow dr = dt.Rows[0];
            PrimaryKey.EOwner owner = (PrimaryKey.EOwner)(int)dr["FO_Item"];
            PrimaryKey key = new PrimaryKey(dr["FK_Item"]);
            // A NULL template leaves inBaseTemplate null. LoadTemplates then returns an empty list
            // without querying.
            PrimaryKey template = dr.IsNull("FK_CLTemplate") ? null : new PrimaryKey(dr["FK_CLTemplate"]);
            // Status is unboxed as a byte, so the column must hold a byte value.
            DynamicChecklist.EStatus depstatus = (DynamicChecklist.EStatus)(byte)dr["Status"];

            // Load all templates needed
            return await LoadTemplates(inConnMgr, owner, key, false, template, depstatus);
        }

        /// <summary>
        /// Load all templates that may apply to this dependency
        /// </summary>
        public static async Task<List<DynamicChecklistTemplate>> LoadTemplates(ConnMgr inConnMgr, PrimaryKey.EOwner inItemOwner,
            PrimaryKey inItemKey, bool inLoadTopLevelItems, PrimaryKey inBaseTemplate = null, DynamicChecklist.EStatus inDepStatus = DynamicChecklist.EStatus.eUnknown)
        {
            // Filled in two rounds: first the generic templates, then templates tied to the item
            // and its related records.
            List<DynamicChecklistTemplate> alltemps = new List<DynamicChecklistTemplate>();

            if (inBaseTemplate == null && !inLoadTopLevelItems)
            {
                //Not looking for top-level item and there is no base template specified,
                //so there are no dependents to be loaded...
                return alltemps;
            }

            PrimaryKey user = inConnMgr.UserKey;
            // Divisions come from the item itself when it is an employee. Otherwise they come from
            // the employee linked to the signed-in user.
            List<PrimaryKey> divs = inConnMgr.GetAllDivisionsForEmployee(inItemOwner == PrimaryKey.EOwner.eEmployee ?
                inItemKey : inConnMgr.GetLinkedEmployeeKeyForUser());
            // With no divisions (a user linked to no employee) the list is (NULL): "IN ()" is not
            // valid SQL, and IN (NULL) matches no division, so only undivided templates load.
            string divstr = divs.Count > 0 ? PrimaryKey.BuildList(divs) : "(NULL)";

            // First round: templates with no owner key and owner value 0 that are not deprecated,
            // carry the automatic bit, and match the division list and current user. divstr is
            // spliced into the text, while the other values are bound as parameters.
            string q = "SELECT checklist_templates.* FROM checklist_templates LEFT JOIN checklist_templatedeps ON checklist_templatedeps.DepTemplate=checklist_templates.PK_Index " +
                "WHERE Deprecated=@Deprecated " +
                "  AND (checklist_templates.Itemtype & @Automatic)<>0 " +
                "  AND (FK_Owner IS NULL AND FO_Owner=@FO_Owner) " +
                $"  AND (FK_Divisions IS NULL OR FK_Divisions IN {divstr}) " +
                "  AND (FK_Users IS NULL OR FK_Users=@FK_Users)";
            // Top-level templates are those with no row in checklist_templatedeps naming them as
            // DepTemplate, because the LEFT JOIN yields NULL there. Dependent loading instead
            // keeps join rows whose BaseTemplate and DepStatus match the base item's template and
            // status.
            if (inLoadTopLevelItems)
            {
                q += " AND DepTemplate IS NULL";
            }
            else
            {
                q += " AND BaseTemplate=@BaseTemplate AND DepStatus=@DepStatus";
            }
            Query iq = new Query(inConnMgr, q, "checklist_templates", false);
            iq.AddInputParameter("@Deprecated", false);
            iq.AddInputParameter("@Automatic", (int)EType.eAutomatic);
            iq.AddInputParameter("@FO_Owner", 0);
            iq.AddInputParameter("@FK_Users", user);
            // @DepStatus is bound even for top-level queries, whose text does not reference it.
            iq.AddInputParameter("@DepStatus", (int)inDepStatus);
            // @BaseTemplate is bound only when a base template exists. Top-level calls may pass
            // none, and their text does not use it.
            if (inBaseTemplate != null) iq.AddInputParameter("@BaseTemplate", inBaseTemplate);

            DataTable idt = await iq.RunAsync();

            // No duplicate check is needed here because the list was empty before this round.
            foreach (DataRow dr in idt.Rows) alltemps.Add(new DynamicChecklistTemplate(dr));

            List<TemplateLoadItem> loaditems = new List<TemplateLoadItem>();
            // The first pair has a null key. The second round then also loads templates for the
            // item's owner type that name no specific owner.
            TemplateLoadItem.Add(loaditems, inItemOwner, null);

            // Without a key no related records can be looked up, so only the generic and
            // owner-type templates are returned. The Query is closed here because the remaining
            // path keeps reusing it.
            if (inItemKey == null)
            {
                iq.Close();
                return alltemps;
            }

            // Add this item
            TemplateLoadItem.Add(loaditems, inItemOwner, inItemKey);

            // Certain items have dependencies that are not tied directly to their relationship
            if (inItemOwner == PrimaryKey.EOwner.eTrackedTest)
            {
                // A tracked test carries its employee, client, site, examiner and test-type owner.
                // Each LEFT JOIN only matches when TestTypeOwner is a poly auth or a badge auth
                // respectively.
                q = "SELECT FK_Employees, tracker_tests.FK_Clients, FK_Sites, FK_Examiners, TestTypeOwner, TestTypeOwnerKey " +
                    "FROM tracker_tests " +
                    "LEFT JOIN poly_auths ON poly_auths.PK_Index=tracker_tests.TestTypeOwnerKey AND tracker_tests.TestTypeOwner=@PolyAuth " +
                    "LEFT JOIN badge_clientauth ON badge_clientauth.PK_Index=tracker_tests.TestTypeOwnerKey AND tracker_tests.TestTypeOwner=@BadgeAuth " +
                    $"WHERE tracker_tests.{PrimaryKey.WhereClause}";    // PK_Index passed
                iq.Reset(q);
                inItemKey.AddWhereParms(iq);
                iq.AddInputParameter("@PolyAuth", (int)PrimaryKey.EOwner.ePolyAuth);
                iq.AddInputParameter("@BadgeAuth", (int)PrimaryKey.EOwner.eBadgeAuth);
                idt = await iq.RunAsync();
                // Exactly one row is required. Otherwise only the pairs gathered so far are used
                // in the second round.
                if (idt.Rows.Count == 1)
                {
                    DataRow dr = idt.Rows[0];
                    PrimaryKey examiner = dr.IsNull("FK_Examiners") ? null : new PrimaryKey(dr["FK_Examiners"]);
                    if (examiner != null)
                    {
                        // The examiner's divisions replace the earlier list. The second round
                        // therefore filters by the examiner's divisions, not the user's or the
                        // employee's.
                        divs = inConnMgr.GetAllDivisionsForEmployee(examiner);
                        divstr = divs.Count > 0 ? PrimaryKey.BuildList(divs) : "(NULL)";
                        TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eTestExaminer, examiner);
                    }
                    TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eClient, new PrimaryKey(dr["FK_Clients"]));
                    TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eSite, new PrimaryKey(dr["FK_Sites"]));
                    TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eEmployee, new PrimaryKey(dr["FK_Employees"]));

                    // The owner and key are reassigned rather than added to the list. Because the
                    // blocks below are separate ifs, the ePolyAuth or eBadgeAuth block then runs
                    // for the test-type owner and adds its client, contract and test type.
                    inItemOwner = (PrimaryKey.EOwner)(int)dr["TestTypeOwner"];
                    inItemKey = new PrimaryKey(dr["TestTypeOwnerKey"]);
                }
            }
            // A scheduled polygraph adds its examiner, site and employee. It then makes its poly
            // auth the current item, so the ePolyAuth block below also runs.
            if (inItemOwner == PrimaryKey.EOwner.eSchPolygraph)
            {
                q = "SELECT FK_Employees, FK_Clients, Location, Examiner, FK_PolyAuths, FK_TestTypes, FK_TestSeries " +
                    $"FROM sch_polygraph WHERE {PrimaryKey.WhereClause}";    // PK_Index Passed
                iq.Reset(q);
                inItemKey.AddWhereParms(iq);
                idt = await iq.RunAsync();
                if (idt.Rows.Count == 1)
                {
                    DataRow dr = idt.Rows[0];
                    PrimaryKey examiner = dr.IsNull("Examiner") ? null : new PrimaryKey(dr["Examiner"]);
                    if (examiner != null)
                    {
                        TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eTestExaminer, examiner);
                    }
                    // A NULL Location still adds an eSite pair with a null key. That pair matches
                    // site-type templates that name no specific site.
                    TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eSite, dr.IsNull("Location") ? null : new PrimaryKey(dr["Location"]));
                    if (!dr.IsNull("FK_Employees")) TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eEmployee, new PrimaryKey(dr["FK_Employees"]));

                    inItemOwner = PrimaryKey.EOwner.ePolyAuth;
                    inItemKey = new PrimaryKey(dr["FK_Polyauths"]);
                    TemplateLoadItem.Add(loaditems, inItemOwner, inItemKey);
                }
            }
            // The LEFT JOIN to testresults returns one row per result, or one row of NULLs when
            // there are none. That is why the test is ">= 1". Examiner, location and employee are
            // taken from the first row only.
            if (inItemOwner == PrimaryKey.EOwner.eTestSeries)
            {
                q = "SELECT FK_Employees, FK_Clients, Location, FK_Examiner, FK_PolyAuths, FK_TestTypes " +
                    "FROM testseries LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index " +
                    $"WHERE testseries.{PrimaryKey.WhereClause}";    // PK_Index Passed
                iq.Reset(q);
                inItemKey.AddWhereParms(iq);
                idt = await iq.RunAsync();
                if (idt.Rows.Count >= 1)
                {
                    DataRow dr = idt.Rows[0];
                    PrimaryKey examiner = dr.IsNull("FK_Examiner") ? null : new PrimaryKey(dr["FK_Examiner"]);
                    if (examiner != null)
                    {
                        TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eTestExaminer, examiner);
                    }
                    if (!dr.IsNull("Location")) TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eSite,
                        dr.IsNull("Location") ? null : new PrimaryKey(dr["Location"]));
                    TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eEmployee, new PrimaryKey(dr["FK_Employees"]));
                    // With a poly auth the chain continues in the ePolyAuth block. Without one,
                    // the client is added along with the test type of every result row. For
                    // example, three results of two types add three eTestType pairs, one repeated.
                    if (!dr.IsNull("FK_PolyAuths"))
                    {
                        inItemOwner = PrimaryKey.EOwner.ePolyAuth;
                        inItemKey = new PrimaryKey(dr["FK_Polyauths"]);
                        TemplateLoadItem.Add(loaditems, inItemOwner, inItemKey);
                    }
                    else
                    {
                        TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eClient, new PrimaryKey(dr["FK_Clients"]));
                        foreach (DataRow tdr in idt.Rows)
                        {
                            TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eTestType, new PrimaryKey(tdr["FK_TestTypes"]));
                        }
                    }
                }
            }
            // A poly auth contributes its client, contract and test type. The contract is reached
            // through the LEFT JOIN on FK_Contracts.
            if (inItemOwner == PrimaryKey.EOwner.ePolyAuth)
            {
                q = "SELECT FK_Clients, FK_Contracts, FK_TestTypes FROM poly_auths LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
                    $"WHERE poly_auths.{PrimaryKey.WhereClause}";    // PK_Index Passed
                iq.Reset(q);
                inItemKey.AddWhereParms(iq);
                idt = await iq.RunAsync();
                if (idt.Rows.Count == 1)
                {
                    DataRow dr = idt.Rows[0];
                    TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eClient, new PrimaryKey(dr["FK_Clients"]));
                    TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eContract, new PrimaryKey(dr["FK_Contracts"]));
                    TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eTestType, new PrimaryKey(dr["FK_TestTypes"]));
                }
            }
            // A badge client authorization contributes its client, contract and badge type. The
            // test type is reached through the badgetypes join.
            if (inItemOwner == PrimaryKey.EOwner.eBadgeAuth)
            {
                q = "SELECT FK_Clients, FK_Contracts, FK_BadgeTypes, FK_TestTypes " +
                    "FROM badge_clientauth LEFT JOIN badgetypes ON badgetypes.PK_Index=badge_clientauth.FK_BadgeTypes " +
                    $"WHERE badge_clientauth.{PrimaryKey.WhereClause}";    // PK_Index Passed
                iq.Reset(q);
                inItemKey.AddWhereParms(iq);
                idt = await iq.RunAsync();
                if (idt.Rows.Count == 1)
                {
                    DataRow dr = idt.Rows[0];
                    TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eClient, new PrimaryKey(dr["FK_Clients"]));
                    TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eContract, new PrimaryKey(dr["FK_Contracts"]));
                    TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eBadgeType, new PrimaryKey(dr["FK_BadgeTypes"]));
                    TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eTestType, new PrimaryKey(dr["FK_TestTypes"]));
                }
            }
            // Two single-column lookups climb from the member field to its group field and then to
            // that field's group, adding both as pairs.
            if (inItemOwner == PrimaryKey.EOwner.eGroupMemField)
            {
                PrimaryKey groupField = await Query.QuickQueryAsync(inConnMgr, inItemKey, "empgroupmemfields", "FK_EmpGroupFields", (PrimaryKey)null);
                TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eGroupField, groupField);
                PrimaryKey group = await Query.QuickQueryAsync(inConnMgr, groupField, "empgroupfields", "FK_Groups", (PrimaryKey)null);
                TemplateLoadItem.Add(loaditems, PrimaryKey.EOwner.eGroup, group);
            }

            // Second round, using every pair collected. divstr may now hold the examiner's
            // divisions instead of the first-round list.
            await LoadTemplates(iq, alltemps, divstr, inConnMgr, loaditems, inLoadTopLevelItems, inBaseTemplate, inDepStatus);

            // The Query is closed only here because the same object was reset and reused for every
            // lookup above.
            iq.Close();

            return alltemps;
        }


        /// <summary>
        /// Load templates using the specified query. List of items can
        /// be specified.
        /// </summary>
        private static async Task LoadTemplates(Query q, List<DynamicChecklistTemplate> cls, string divstr, ConnMgr inConnMgr,
            List<TemplateLoadItem> loadItems, bool inLoadTopLevelItems, PrimaryKey inBaseTemplate = null, DynamicChecklist.EStatus inDepStatus = DynamicChecklist.EStatus.eUnknown)
        {
            if (inBaseTemplate == null && !inLoadTopLevelItems)
            {
                //Not looking for top-level item and there is no base template specified,
                //so there are no dependents to be loaded...
                return;
            }

            PrimaryKey user = inConnMgr.UserKey;

            // Uses the same filters as the first round, except that the owner condition is
            // supplied by the OR group built below from loadItems.
            string q1 = "SELECT checklist_templates.* FROM checklist_templates LEFT JOIN checklist_templatedeps ON checklist_templatedeps.DepTemplate=checklist_templates.PK_Index " +
                "WHERE Deprecated=@Deprecated " +
                "  AND (checklist_templates.Itemtype & @Automatic)<>0 " +
                $"  AND (FK_Divisions IS NULL OR FK_Divisions IN {divstr}) " +
                "  AND (FK_Users IS NULL OR FK_Users=@FK_Users)";

            if (inLoadTopLevelItems)
            {
                q1 += " AND DepTemplate IS NULL";
            }
            else
            {
                q1 += " AND BaseTemplate=@BaseTemplate AND DepStatus=@DepStatus";
            }
            // loadItems must hold at least one pair, or the text ends in "AND ()". The public
            // caller always adds the (owner, null) pair first.
            q1 += " AND (";

            // The flag puts " OR " only between terms, not before the first one.
            bool first = true;
            foreach (TemplateLoadItem item in loadItems)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    q1 += " OR ";
                }

                if (item.Key == null)
                {
                    q1 += $"(FK_Owner IS NULL AND FO_Owner={(int)item.Owner})";
                }
                else
                {
                    // The key's Index and the owner's int value are written into the text. For
                    // example, pairs (eSchPolygraph, null) and (eSchPolygraph, key with Index 42)
                    // produce "((FK_Owner IS NULL AND FO_Owner=p) OR (FK_Owner=42 AND
                    // FO_Owner=p))", where p is eSchPolygraph's int value.
                    q1 += $"(FK_Owner={item.Key.Index} AND FO_Owner={(int)item.Owner})";
                }
            }
            q1 += ")";

            // The caller's Query is reused. Its text is replaced and every parameter the new text
            // uses is bound again.
            q.Reset(q1);
            q.AddInputParameter("@Deprecated", false);
            q.AddInputParameter("@Automatic", (int)EType.eAutomatic);
            q.AddInputParameter("@FK_Users", user);
            q.AddInputParameter("@DepStatus", (int)inDepStatus);
            if (inBaseTemplate != null) q.AddInputParameter("@BaseTemplate", inBaseTemplate);

            DataTable dt = await q.RunAsync();

            foreach (DataRow dr in dt.Rows)
            {
                DynamicChecklistTemplate template = new DynamicChecklistTemplate(dr);
                // Linear search by Key, so a template found in the first round, or returned twice
                // by the join, is added only once.
                if (cls.Find((cc) => { return cc.Key == template.Key;}) == null)
                {
                    //Not already in our list, so add it
                    cls.Add(template);
                }
            }
        }

        /// <summary>
        /// Load templates using the specified query
        /// </summary>
        public static async Task LoadTemplates(Query q, List<DynamicChecklistTemplate> cls, string divstr, ConnMgr inConnMgr,
            PrimaryKey.EOwner inItemOwner, PrimaryKey inItemKey,
            bool inLoadTopLevelItems, PrimaryKey inBaseTemplate = null, DynamicChecklist.EStatus inDepStatus = DynamicChecklist.EStatus.eUnknown)
        {
            if (inBaseTemplate == null && !inLoadTopLevelItems)
            {
                //Not looking for top-level item and there is no base template specified,
                //so there are no dependents to be loaded...
                return;
            }

            // Single-owner variant: the same filters, but one owner condition bound as parameters
            // instead of an OR group.
            PrimaryKey user = inConnMgr.UserKey;

            string q1 = "SELECT checklist_templates.* FROM checklist_templates LEFT JOIN checklist_templatedeps ON checklist_templatedeps.DepTemplate=checklist_templates.PK_Index " +
                "WHERE Deprecated=@Deprecated " +
                "  AND (checklist_templates.Itemtype & @Automatic)<>0 " +
                $"  AND (FK_Divisions IS NULL OR FK_Divisions IN {divstr}) " +
                "  AND (FK_Users IS NULL OR FK_Users=@FK_Users)";
            // A null key selects templates for that owner type that name no specific owner. A key
            // selects templates tied to exactly that owner.
            if (inItemKey == null)
            {
                q1 += "   AND (FK_Owner IS NULL AND FO_Owner=@FO_Owner)" ;
            }
            else
            {
                q1 += "   AND (FK_Owner=@FK_Owner AND FO_Owner=@FO_Owner)" ;
            }

            if (inLoadTopLevelItems)
            {
                q1 += " AND DepTemplate IS NULL";
            }
            else
            {
                q1 += " AND BaseTemplate=@BaseTemplate AND DepStatus=@DepStatus";
            }
            q.Reset(q1);
            q.AddInputParameter("@Deprecated", false);
            q.AddInputParameter("@Automatic", (int)EType.eAutomatic);
            // @FK_Owner is bound even when the key is null, although the null-key text does not
            // reference it.
            q.AddInputParameter("@FK_Owner", inItemKey);
            q.AddInputParameter("@FO_Owner", (int)inItemOwner);
            q.AddInputParameter("@FK_Users", user);
            q.AddInputParameter("@DepStatus", (int)inDepStatus);
            if (inBaseTemplate != null) q.AddInputParameter("@BaseTemplate", inBaseTemplate);

            DataTable dt = await q.RunAsync();

            foreach (DataRow dr in dt.Rows)
            {
                DynamicChecklistTemplate template = new DynamicChecklistTemplate(dr);
                if (cls.Find((cc) => { return cc.Key == template.Key; }) == null)
                {
                    //Not already in our list, so add it
                    cls.Add(template);
                }
            }
        }

        #endregion //LoadTemplates




        #region ComputeDueDate

        /// <summary>
        /// Compute the due date of an item based on the settings of the template
        /// </summary>
        public async Task<DateTime?> ComputeDueDate(ConnMgr inConnMgr, DynamicChecklist inItem)
        {
            // tdate holds the lookup chosen by the switch and is awaited once below. It stays null
            // when no base-date lookup applies.
            Task <DateTime?> tdate = null;
            DateTime? duedate = null;
            // Always false here, so the weekend shift below always runs.
            bool allowWeekends = false;

            // DueType values without a case, such as eDueOnScheduledDate_Deprecated, leave both
            // tdate and duedate null, so the result is null.
            switch (DueType)
            {
                case EDueType.eNoDueDate:
                {
                    tdate = null;
                    break;
                }
                case EDueType.eDueImmediately:
                {
                    // Set directly without a lookup. Because tdate stays null, DuePeriod and the
                    // weekend shift do not apply, so the result is today even on a weekend.
                    duedate = DateTime.Today;
                    break;
                }
                // The "first checklist" is the lowest-PK_Index checklist row for the same item,
                // which the helper looks up.
                case EDueType.eDueFromDueDateOfFirstChecklist:
                {
                    tdate = DueDate_FirstItemDue(inConnMgr, inItem);
                    break;
                }
                case EDueType.eDueFromCompletionOfFirstChecklist:
                {
                    tdate = DueDate_FirstItemCompleted(inConnMgr, inItem);
                    break;
                }
                case EDueType.eDueFromCreationOfItem:
                {
                    tdate = DueDate_ItemCreated(inConnMgr, inItem);
                    break;
                }
                // The dependent cases read the base item linked to this item through
                // checklist_deps.
                case EDueType.eDueFromDueDateOfDependent:
                {
                    tdate = DueDate_DepDueDate(inConnMgr, inItem);
                    break;
                }
                case EDueType.eDueFromCompletionOfDependent:
                {
                    tdate = DueDate_DepCompletionDate(inConnMgr, inItem);
                    break;
                }
                case EDueType.eDueFromScheduledDate:
                {
                    // Only scheduled polygraphs and test series produce a base date. Badge and
                    // tracked-test owners, and any owner not listed, leave tdate null.
                    switch (inItem.ItemOwner)
                    {
                        // Drug Testing
                        case PrimaryKey.EOwner.eSchBadge:
                        case PrimaryKey.EOwner.eBadge:
                        case PrimaryKey.EOwner.eTrackedTest:
                            break;
                        // Polygraph & FE
                        case PrimaryKey.EOwner.eSchPolygraph:
                        {
                            tdate = DueDate_PolyScheduled(inConnMgr, inItem.ItemKey);
                            break;
                        }
                        case PrimaryKey.EOwner.eTestSeries:
                        {
                            tdate = DueDate_TestSeriesScheduled(inConnMgr, inItem.ItemKey);
                            break;
                        }
                    }
                    break;
                }
                case EDueType.eDueFromTestDate:
                {
                    switch (inItem.ItemOwner)
                    {
                        // Drug Testing
                        case PrimaryKey.EOwner.eSchBadge:
                        case PrimaryKey.EOwner.eBadge:
                        case PrimaryKey.EOwner.eTrackedTest:
                            break;

                        // Polygraph & FE
                        case PrimaryKey.EOwner.eSchPolygraph:
                            // For a scheduled polygraph, the test date is its scheduled DateTime,
                            // the same value eDueFromScheduledDate uses.
                            tdate = DueDate_PolyScheduled(inConnMgr, inItem.ItemKey);
                            break;
                        case PrimaryKey.EOwner.eTestSeries:
                        {
                            tdate = DueDate_TestSeriesTestDate(inConnMgr, inItem.ItemKey);
                            break;
                        }
                    }
                    break;
                }
            }

            // Set due date based on DuePeriod
            if (tdate != null)
            {
                // Drops the time of day, adds DuePeriod days and raises past dates to today. For
                // example, a base of Tuesday 14:30 with DuePeriod 4 gives Saturday 00:00.
                duedate = await tdate;
                duedate = (duedate.Value).Date;
                duedate = (duedate.Value).AddDays(DuePeriod);
                if ((duedate) < DateTime.Today) duedate = DateTime.Today;

                // Deal with weekends
                if (!allowWeekends)
                {
                    // A Sunday moves forward to Monday and a Saturday moves back to Friday. The
                    // Saturday from the example above becomes Friday; a DuePeriod of 5 would give
                    // Sunday and then Monday.
                    if ((duedate.Value).DayOfWeek == DayOfWeek.Sunday)
                    {
                        duedate = (duedate.Value).AddDays(1);
                    }
                    else if ((duedate.Value).DayOfWeek == DayOfWeek.Saturday)
                    {
                        duedate = (duedate.Value).AddDays(-1);
                    }
                }
            }

            return duedate;
        }

        /// <summary>
        /// Finds the checklist row with the smallest PK_Index among those for the same FK_Item and
        /// FO_Item and returns its DueDate. It returns null when there is no such row or the date
        /// is NULL.
        /// </summary>
        private async Task<DateTime?> DueDate_FirstItemDue(ConnMgr inConnMgr, DynamicChecklist inItem)
        {
            DateTime? duedate = null;
            string q = "SELECT DueDate FROM checklist WHERE checklist.PK_Index=(SELECT MIN(PK_Index) FROM checklist AS CL WHERE CL.FK_Item=@ItemKey AND CL.FO_Item=@ItemOwner)";
            Query iq = new Query(inConnMgr, q, "checklist", false);
            iq.AddInputParameter("@ItemOwner", (int)inItem.ItemOwner);
            iq.AddInputParameter("@ItemKey", inItem.ItemKey);

            DataTable dt = await iq.RunAsync();
            iq.Close();

            // The MIN subquery yields one row or none, so any other count means no date.
            if (dt.Rows.Count != 1)
            {
                return duedate;
            }

            DataRow dr = dt.Rows[0];
            if (!dr.IsNull("DueDate")) duedate = (DateTime)dr["DueDate"];

            return duedate;
        }

        /// <summary>
        /// Same lookup as DueDate_FirstItemDue but reads DateCompleted, which stays NULL until that
        /// first item is completed.
        /// </summary>
        private async Task<DateTime?> DueDate_FirstItemCompleted(ConnMgr inConnMgr, DynamicChecklist inItem)
        {
            DateTime? duedate = null;
            string q = "SELECT DateCompleted FROM checklist WHERE checklist.PK_Index=(SELECT MIN(PK_Index) FROM checklist AS CL WHERE CL.FK_Item=@ItemKey AND CL.FO_Item=@ItemOwner)";
            Query iq = new Query(inConnMgr, q, "checklist", false);
            iq.AddInputParameter("@ItemOwner", (int)inItem.ItemOwner);
            iq.AddInputParameter("@ItemKey", inItem.ItemKey);

            DataTable dt = await iq.RunAsync();
            iq.Close();

            if (dt.Rows.Count != 1)
            {
                return duedate;
            }

            DataRow dr = dt.Rows[0];
            if (!dr.IsNull("DateCompleted")) duedate = (DateTime)dr["DateCompleted"];

            return duedate;
        }

        /// <summary>
        /// Reads the DateAdded of this item's own checklist row, selected by its ChecklistKey.
        /// </summary>
        private async Task<DateTime?> DueDate_ItemCreated(ConnMgr inConnMgr, DynamicChecklist inItem)
        {
            DateTime? duedate = null;
            string q = "SELECT DateAdded FROM checklist WHERE checklist.PK_Index=@CLKey";
            Query iq = new Query(inConnMgr, q, "checklist", false);
            iq.AddInputParameter("@CLKey", inItem.ChecklistKey);

            DataTable dt = await iq.RunAsync();
            iq.Close();

            if (dt.Rows.Count != 1)
            {
                return duedate;
            }

            DataRow dr = dt.Rows[0];
            if (!dr.IsNull("DateAdded")) duedate = (DateTime)dr["DateAdded"];

            return duedate;
        }

        /// <summary>
        /// Follows checklist_deps from this item (DepItem) to its base item and returns that item's
        /// DueDate. Exactly one base item is required; with none, or with two or more, the result
        /// is null rather than a choice among them.
        /// </summary>
        private async Task<DateTime?> DueDate_DepDueDate(ConnMgr inConnMgr, DynamicChecklist inItem)
        {
            DateTime? duedate = null;
            string q = "SELECT DueDate FROM checklist_deps INNER JOIN checklist ON checklist.PK_Index=checklist_deps.BaseItem WHERE checklist_deps.DepItem=@CLKey";
            Query iq = new Query(inConnMgr, q, "checklist", false);
            iq.AddInputParameter("@CLKey", inItem.ChecklistKey);

            DataTable dt = await iq.RunAsync();
            iq.Close();

            if (dt.Rows.Count != 1)
            {
                return duedate;
            }

            DataRow dr = dt.Rows[0];
            if (!dr.IsNull("DueDate")) duedate = (DateTime)dr["DueDate"];

            return duedate;
        }

        /// <summary>
        /// Same link as DueDate_DepDueDate but returns the base item's DateCompleted, which is null
        /// while the base item is open.
        /// </summary>
        private async Task<DateTime?> DueDate_DepCompletionDate(ConnMgr inConnMgr, DynamicChecklist inItem)
        {
            DateTime? duedate = null;
            string q = "SELECT DateCompleted FROM checklist_deps INNER JOIN checklist ON checklist.PK_Index=checklist_deps.BaseItem WHERE checklist_deps.DepItem=@CLKey";
            Query iq = new Query(inConnMgr, q, "checklist", false);
            iq.AddInputParameter("@CLKey", inItem.ChecklistKey);

            DataTable dt = await iq.RunAsync();
            iq.Close();

            if (dt.Rows.Count != 1)
            {
                return duedate;
            }

            DataRow dr = dt.Rows[0];
            if (!dr.IsNull("DateCompleted")) duedate = (DateTime)dr["DateCompleted"];

            return duedate;
        }

        /// <summary>
        /// Returns the scheduled DateTime of the sch_polygraph row, or null when the row or value
        /// is missing.
        /// </summary>
        private async Task<DateTime?> DueDate_PolyScheduled(ConnMgr inConnMgr, PrimaryKey inItemKey)
        {
            DateTime? duedate = null;
            string q = "SELECT DateTime FROM sch_polygraph WHERE PK_Index=@ItemKey";
            Query iq = new Query(inConnMgr, q, "sch_polygraph", false);
            iq.AddInputParameter("@ItemKey", inItemKey);

            DataTable dt = await iq.RunAsync();
            iq.Close();

            if (dt.Rows.Count != 1)
            {
                return duedate;
            }

            DataRow dr = dt.Rows[0];
            if (!dr.IsNull("DateTime")) duedate = (DateTime)dr["DateTime"];

            return duedate;
        }

        /// <summary>
        /// Prefers the scheduled polygraph DateTime and falls back to the result TestDate. The
        /// joins can return several rows, but only the first is read. Rows[0] is read without a
        /// count check, so the series row must exist.
        /// </summary>
        private async Task<DateTime?> DueDate_TestSeriesScheduled(ConnMgr inConnMgr, PrimaryKey inItemKey)
        {
            DateTime? duedate = null;
            string q = "SELECT sch_polygraph.DateTime, testresults.TestDate " +
                "FROM testseries " +
                "LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index " +
                "LEFT JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index " +
                "WHERE testseries.PK_Index=@ItemKey";
            Query iq = new Query(inConnMgr, q, "testseries", false);
            iq.AddInputParameter("@ItemKey", inItemKey);

            DataTable dt = await iq.RunAsync();
            iq.Close();

            DataRow dr = dt.Rows[0];
            if (!dr.IsNull("DateTime"))
            {
                duedate = (DateTime?)dr["DateTime"];
            }
            else if (!dr.IsNull("TestDate"))
            {
                duedate = (DateTime?)dr["TestDate"];
            }

            return duedate;
        }

        /// <summary>
        /// Returns the TestDate of the first result row for the series. Rows[0] is read directly,
        /// so the series must have at least one result.
        /// </summary>
        private async Task<DateTime?> DueDate_TestSeriesTestDate(ConnMgr inConnMgr, PrimaryKey inItemKey)
        {
            DateTime? duedate = null;
            string q = "SELECT TestDate " +
                "FROM testresults " +
                "WHERE FK_TestSeries=@ItemKey";
            Query iq = new Query(inConnMgr, q, "testresults", false);
            iq.AddInputParameter("@ItemKey", inItemKey);

            DataTable dt = await iq.RunAsync();
            iq.Close();

            DataRow dr = dt.Rows[0];
            if (!dr.IsNull("TestDate")) duedate = (DateTime?)dr["TestDate"];

            return duedate;
        }

        #endregion //ComputeDueDate

    }
}
