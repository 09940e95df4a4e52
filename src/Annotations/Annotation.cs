/*
 * Loads the annotations attached to one owner record and wraps each row as a list item whose
 * columns show the effective date and time, the type name and the comments. GetAnnotations first
 * queries the annotations owned directly by the key. For a badge owner only, it then looks up the
 * badge's employee and badge type, finds that employee's other badges and appends their shared
 * annotations, marked with IsDirect false. Every query is closed before its table is read, and
 * direct entries always precede indirect ones in the returned list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

namespace HQ.Annotations
{
    public class Annotation : PKListItem
    {
        /// <summary>
        /// Bit flags, so one value can combine several options; eShared is the bit the
        /// shared-annotation query tests against annotation_types.Options.
        /// </summary>
        [Flags]
        public enum EOptions
        {
            eNone = 0x0000,
            eShared = 0x0001,
            eWarning = 0x0002
        }

        public string AnnotationName { get; set; }
        public string Comments { get; set; }
        public EOptions Options { get; set; }
        public DateTime? EffDate { get; set; }
        public DateTime? ExpDate { get; set; }
        public bool IsDirect { get; set; }

        public Annotation(DataRow inRow, bool inIsDirect)
            : base(inRow)
        {
            AnnotationName = inRow["Name"] as string;
            Comments = inRow["Comments"] as string;
            // The Options column must hold a boxed int, because unboxing straight to int throws on
            // any other numeric type.
            Options = (EOptions)(int)inRow["Options"];
            if (!inRow.IsNull("DateTime"))
                EffDate = (DateTime)inRow["DateTime"];
            if (!inRow.IsNull("ExpDate"))
                ExpDate = (DateTime)inRow["ExpDate"];
            IsDirect = inIsDirect;
            // The first display column joins the short date and the 24-hour time with a space, so
            // a missing EffDate yields a lone space rather than an empty string.
            string[] l = new string[] { string.Format("{0} {1}", EffDate == null ? "" : EffDate.Value.ToShortDateString(),
                EffDate == null ? "" : EffDate.Value.ToString("HH:mm")), AnnotationName, Comments };
            SetItems(l);
        }

        public static List<Annotation> GetAnnotations(ConnMgr mConnMgr, PrimaryKey.EOwner mOwner, PrimaryKey mOwnerKey)
        {
            // Direct annotations first
            List<Annotation> annotations = new List<Annotation>();

            string sql = "SELECT annotations.PK_Index, annotations.`DateTime`, ExpDate, annotation_types.Name, annotations.Comments," +
                         "annotations.Owner, annotations.OwnerKey, Options " +
                         "FROM annotations INNER JOIN annotation_types " +
                            "ON annotation_types.PK_Index=annotations.FK_AnnotationType " +
                         "WHERE Owner=@Owner AND OwnerKey=@OwnerKey " +
                         "ORDER BY `DateTime`";
            Query q = new Query(mConnMgr, sql, "annotations");
            q.AddInputParameter("@Owner", (int)mOwner);
            q.AddInputParameter("@OwnerKey", mOwnerKey);
            DataTable t = q.Run();
            q.Close();
            foreach (DataRow row in t.Rows)
                annotations.Add(new Annotation(row, true));

            PrimaryKey empKey = null;
            PrimaryKey.EOwner mapOwner = PrimaryKey.EOwner.eUnknown;
            PrimaryKey mapKey = null;

            // If the owner is a badge,then find its employee and look for shared annotations
            if (mOwner == PrimaryKey.EOwner.eBadge)
            {
                // Both lookups start from the owning badge's own row: its employee decides which
                // sibling badges to search, and its badge type is the key that annotation_map rows
                // may restrict shared types to.
                empKey = Query.QuickQuery(mConnMgr, mOwnerKey, "badges", "FK_Employees", empKey);
                mapKey = Query.QuickQuery(mConnMgr, mOwnerKey, "badges", "FK_BadgeTypes", mapKey);
                mapOwner = PrimaryKey.EOwner.eBadgeType;

                sql = "SELECT PK_Index FROM badges WHERE FK_Employees=@EmpKey AND PK_Index<>@OwnerKey";
            }

            // Without an employee there are no shared annotations to look for.
            if (empKey == null)
                return annotations;

            // For a badge owner this reuses the sibling-badge SQL, which matches every badge of
            // the same employee except the owner itself; if there are no siblings, only the direct
            // annotations are returned.
            q = new Query(mConnMgr, sql, "table");
            q.AddInputParameter("@EmpKey", empKey);
            q.AddInputParameter("@OwnerKey", mOwnerKey);
            t = q.Run();
            q.Close();
            if ((t.Rows.Count == 0))
                return annotations;

            // Filter these results by indirect maps and EOptions.eShared
            sql = "SELECT annotations.PK_Index, annotations.`DateTime`, ExpDate, annotation_types.Name, annotations.Comments," +
                  "annotations.Owner, annotations.OwnerKey, Options " +
                  "FROM annotations INNER JOIN annotation_types " +
                  "ON annotation_types.PK_Index=annotations.FK_AnnotationType " +
                  "LEFT JOIN annotation_map ON annotation_map.FK_AnnotationType=annotation_types.PK_Index " +
                  "WHERE annotations.Owner=@Owner " +
                  "AND annotations.OwnerKey IN " + PrimaryKey.BuildList("PK_Index",t) + "  " +
                  "AND (annotation_types.Options & @SharedFlag) <> 0 " + // Bitmask EOptions.eShared
                  "AND (annotation_map.Owner IS NULL " +
                  "   OR (annotation_map.Owner=@MapOwner AND annotation_map.OwnerKey IS NULL)" +
                  "   OR (annotation_map.Owner=@MapOwner AND annotation_map.OwnerKey=@MapOwnerKey)) " +
                  "ORDER BY `DateTime`";
            // A sibling annotation passes when its type carries the eShared bit and its type
            // either has no map row, is mapped to the badge-type owner code with a null key, or is
            // mapped to exactly this badge's type. Owner is still the badge owner code, so only
            // annotations on sibling badges match.
            q = new Query(mConnMgr, sql, "annotations");
            q.AddInputParameter("@Owner", (int)mOwner);
            q.AddInputParameter("@SharedFlag", (int) Annotation.EOptions.eShared);
            q.AddInputParameter("@MapOwner", (int)mapOwner);
            q.AddInputParameter("@MapOwnerKey", mapKey);
            t = q.Run();
            q.Close();
            foreach (DataRow row in t.Rows)
                annotations.Add(new Annotation(row, false));
 
            return annotations;
         }
    }
}
