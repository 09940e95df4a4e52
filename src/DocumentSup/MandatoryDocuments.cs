/*
 * Lists the mandatory documents attached to a test series, with the logged-in user's review date
 * for each, and offers static helpers to check and record reviews. The constructor stores the
 * connection and series key, then fills the list through LoadData. Double-clicking a row opens
 * that document in EditDocument and reloads the list once the dialog closes. HasMandatoryDocuments
 * counts the same document set but keeps only the ones this user has not reviewed.
 * MarkDocumentReviewed writes or refreshes the user's review date, and logs an event when a series
 * key is supplied.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace HQ.DocumentSup
{
  /// <summary>
  /// Dialog showing mandatory documents for the TestSeries plus their review status for the logged-in User.
  /// </summary>
  public partial class MandatoryDocuments : Form
  {
    //--------------------------------------------------------------------------
    /// <summary>
    /// Class constructor.
    /// </summary>
    public MandatoryDocuments(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
    {
      // This must run before LoadData, because LoadData fills lv_Docs.
      InitializeComponent();
      // Record ConnMgr for use in isolated methods
      mConnMgr = inConnMgr;
      // Both fields must be set before LoadData, which reads them.
      mTestSeriesKey = inTestSeriesKey;
      LoadData();
    }//MandatoryDocuments()
    //--------------------------------------------------------------------------
    /// <summary>
    /// Check for Mandatory documents not reviewed by the current user.
    /// </summary>
    public static bool HasMandatoryDocuments(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
    {
      // The user test sits in the JOIN's ON clause, so documents with no review by this user still
      // appear, with NULL docreview columns. The IS NULL test then keeps only those. A document
      // counts if its Mandatory bit is set, whatever other DocOptions bits it has, and if either
      // owner slot points at the series.
      string sql = "SELECT COUNT(*) FROM documents " +
                   "LEFT JOIN docreview ON docreview.FK_Documents=documents.PK_Index AND docreview.FK_User=@FK_User " +
                   "WHERE docreview.PK_Index IS NULL AND (DocOptions & @Mandatory) <> 0 " +
                   "  AND ((Owner=@TestSeries AND OwnerKey=@TestSeriesKey) " +
                   "    OR (Owner2=@TestSeries AND Owner2Key=@TestSeriesKey))";
      Query seriesDocQ = new Query(inConnMgr, sql, "documents", false);
      seriesDocQ.AddInputParameter("@TestSeriesKey", inTestSeriesKey);
      seriesDocQ.AddInputParameter("@TestSeries", (int)PrimaryKey.EOwner.eTestSeries);
      seriesDocQ.AddInputParameter("@Mandatory", (int)DocSupport.EDocOptions.Mandatory);
      seriesDocQ.AddInputParameter("@FK_User", inConnMgr.UserKey);
      DataTable dt = seriesDocQ.Run();
      seriesDocQ.Close();
      // COUNT(*) yields a single row. The row guard protects the index, and the result is true
      // when at least one unreviewed document exists.
      return (dt.Rows.Count > 0 && Convert.ToInt32(dt.Rows[0][0]) > 0);
    }//HasMandatoryDocuments()
    //--------------------------------------------------------------------------
    public static bool IsDocumentReviewed(ConnMgr inConnMgr, PrimaryKey inDocumentKey)
    {
      string sql = "SELECT COUNT(*) FROM docreview WHERE FK_Documents=@FK_Documents AND FK_User=@FK_User";
      Query reviewQ = new Query(inConnMgr, sql, "docreview", false);
      reviewQ.AddInputParameter("@FK_Documents", inDocumentKey);
      reviewQ.AddInputParameter("@FK_User", inConnMgr.UserKey);
      DataTable dt = reviewQ.Run();
      reviewQ.Close();
      return (dt.Rows.Count > 0 && Convert.ToInt32(dt.Rows[0][0]) > 0);
    }//IsDocumentReviewed()
    //--------------------------------------------------------------------------
    public static void MarkDocumentReviewed(ConnMgr inConnMgr, PrimaryKey inDocumentKey, PrimaryKey inTestSeriesKey)
    {
      // If the insert hits a duplicate key, only ReviewDate is overwritten with the new time, so a
      // repeated review refreshes the date.
      string sql = "INSERT INTO docreview SET FK_Documents=@FK_Documents, FK_User=@FK_User, ReviewDate=@ReviewDate " +
                   "ON DUPLICATE KEY UPDATE ReviewDate=@ReviewDate";
      NonQuery reviewQ = new NonQuery(inConnMgr, sql);
      reviewQ.AddInputParameter("@FK_Documents", inDocumentKey);
      reviewQ.AddInputParameter("@FK_User", inConnMgr.UserKey);
      reviewQ.AddInputParameter("@ReviewDate", DateTime.Now);
      reviewQ.Run();
      reviewQ.Close();
      // Log event
      if (inTestSeriesKey != null)
        Tests.Log(inConnMgr, Tests.ETestLogging.eDocReviewed, inTestSeriesKey);
    }//MarkDocumentReviewed()
    //--------------------------------------------------------------------------
    private void LoadData()
    {
      lv_Docs.Items.Clear();
      // This query has no IS NULL filter, so reviewed documents are listed too, and the LEFT JOIN
      // supplies their ReviewDate.
      string sql = "SELECT documents.PK_Index, Descr, Filename, ReviewDate FROM documents " +
                   "LEFT JOIN docreview ON docreview.FK_Documents=documents.PK_Index AND docreview.FK_User=@FK_User " +
                   "WHERE (DocOptions & @Mandatory) <> 0 " +
                   "  AND ((Owner=@TestSeries AND OwnerKey=@TestSeriesKey) " +
                   "    OR (Owner2=@TestSeries AND Owner2Key=@TestSeriesKey)) " +
                   "ORDER BY Descr";
      Query docQ = new Query(mConnMgr, sql, "documents", false);
      docQ.AddInputParameter("@FK_User", mConnMgr.UserKey);
      docQ.AddInputParameter("@TestSeriesKey", mTestSeriesKey);
      docQ.AddInputParameter("@TestSeries", (int)PrimaryKey.EOwner.eTestSeries);
      docQ.AddInputParameter("@Mandatory", (int)DocSupport.EDocOptions.Mandatory);
      DataTable docDT = docQ.Run();
      docQ.Close();
      foreach (DataRow drow in docDT.Rows)
      {
        string rdate = "";
        // A NULL ReviewDate means the LEFT JOIN found no review by this user, and the Review Date
        // column stays empty.
        if (!drow.IsNull("ReviewDate"))
        {
          DateTime dt = (DateTime)drow["ReviewDate"];
          // Formats the date with the current culture's short date pattern followed by its short
          // time pattern.
          rdate = $"{dt:d} {dt:t}";
        }
        string[] subItems = { drow["Descr"].ToString(), drow["Filename"].ToString(), rdate };
        // The PKListItem wraps the whole row, and its Key is what the double-click handler passes
        // to EditDocument.
        lv_Docs.Items.Add(new PKListItem(drow, subItems));
      }
    }//LoadData()
    //--------------------------------------------------------------------------
    /// <summary>
    /// Display the document for editing.
    /// </summary>
    private void lv_Docs_DoubleClick(object sender, EventArgs e)
    {
      // FirstOrDefault gives null when nothing is selected, which ends the handler early.
      PKListItem item = lv_Docs.SelectedItems.Cast<PKListItem>().FirstOrDefault();
      if (item == null)
        return;
      EditDocument docDlg = new EditDocument(mConnMgr, item.Key, true);
      docDlg.LoadDocument(item.Key);
      docDlg.ShowDialog(this);
      // Reloads after the modal dialog closes, so review dates reflect anything done in the
      // editor.
      LoadData();
    }//lv_Docs_DoubleClick()
    //--------------------------------------------------------------------------
  }//MandatoryDocuments
}
