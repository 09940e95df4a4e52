/*
 * Looks in the documents table for a document filed under any of the given receivable keys and
 * owned by both the employee and the current test series or scheduled appointment. The test item
 * is queried first and then the appointment, so a match on either completes the step. With no
 * match, or with neither record loaded, the step stays incomplete and is queried again on the next
 * check.
 */
using System.Windows.Forms;

namespace HQ
{
    class ExamAssistantItem_Receivable : ExamAssistantItem
    {
        /// <summary>
        /// The receivable keys are written into the query's IN list as literal text rather than
        /// bound as parameters.
        /// </summary>
        private PrimaryKey[] mReceivableKey;

        public ExamAssistantItem_Receivable(ExamAssistant inAssistant, string inText, string inHelp, PrimaryKey[] inReceivableKey)
            : base(inAssistant, inText, inHelp)
        {
            mReceivableKey = inReceivableKey;
        }
        protected override EState CheckCompletion()
        {
            if (State != EState.Incomplete)
                return State; // Don't re-check once the state is settled

            if (TestItem != null)
            {
                string idList = PrimaryKey.BuildList(mReceivableKey);
                string qstr = "SELECT COUNT(*) FROM documents WHERE documents.FK_Receivables IN " + idList
                            + "  AND Owner=@Owner AND OwnerKey=@OwnerKey AND Owner2=@Owner2 AND Owner2Key=@Owner2Key";
                Query query = new Query(mAssistant.ConnMgr, qstr, "documents");
                query.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);
                query.AddInputParameter("@OwnerKey", TestItem.EmployeeKey);
                query.AddInputParameter("@Owner2", (int)PrimaryKey.EOwner.eTestSeries);
                query.AddInputParameter("@Owner2Key", TestItem.Key);

                System.Data.DataTable dt = query.Run();
                query.Close();

                // COUNT(*) returns one row holding a single count, read here as a long. A count of
                // zero falls through to the appointment check.
                if ((long)dt.Rows[0][0] > 0)
                    return EState.Complete;
            }
            // This also runs when a test item exists but has no matching document, and it pairs
            // the appointment key with the eSchPolygraph owner type.
            if (SchPoly != null)
            {
                string idList = PrimaryKey.BuildList(mReceivableKey);
                string qstr = "SELECT COUNT(*) FROM documents WHERE documents.FK_Receivables IN " + idList
                            + "  AND Owner=@Owner AND OwnerKey=@OwnerKey AND Owner2=@Owner2 AND Owner2Key=@Owner2Key";
                Query query = new Query(mAssistant.ConnMgr, qstr, "documents");
                query.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);
                query.AddInputParameter("@OwnerKey", SchPoly.EmployeeKey);
                query.AddInputParameter("@Owner2", (int)PrimaryKey.EOwner.eSchPolygraph);
                query.AddInputParameter("@Owner2Key", SchPoly.Key);

                System.Data.DataTable dt = query.Run();
                query.Close();

                if ((long)dt.Rows[0][0] > 0)
                    return EState.Complete;
            }
            return EState.Incomplete;
        }
    }
}
