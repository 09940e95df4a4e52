/*
 * Tests the data layer against a live test database. Rows are written with NonQuery and read back
 * with Query by the key the insert returns, and the Query helpers read or update single columns.
 * Every test takes its own admin session from the shared TestDatabase fixture and closes each
 * Query or NonQuery after its last Run. The other tests check that PK_Modified is restamped, which
 * .NET types values come back as, and that a transaction spans several statements run on one
 * NonQuery.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace HQ.Tests.Core
{
    /// <summary>
    /// Query, NonQuery and PrimaryKey as the code joins them, on MariaDB through the Devart
    /// stand-in.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class DataLayerTests
    {
        private readonly TestDatabase mDb;

        public DataLayerTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Inserts one settings row stamped with the session's user. It returns the key that
        /// Run("settings") yields for the new row, so callers get a row they can find again.
        /// </summary>
        private PrimaryKey InsertSetting(ConnMgr inConnMgr, string inSetting, long inValue)
        {
            NonQuery nq = new NonQuery(inConnMgr, "INSERT settings SET Setting=@Setting, Value=@Value, FK_Users=@FK_Users");
            nq.AddInputParameter("@Setting", inSetting);
            nq.AddInputParameter("@Value", inValue);
            nq.AddInputParameter("@FK_Users", inConnMgr.UserKey);
            PrimaryKey key = nq.Run("settings");
            nq.Close();
            return key;
        }

        [Fact]
        public void RowWrittenWithNonQueryReadsBackByItsKey()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = InsertSetting(connMgr, "TB EMPLOYEES", 1);
            Assert.True(key.Index > 0);

            // The where text comes from PrimaryKey.WhereClause and its values from AddWhereParms,
            // so the two must be used as a pair.
            Query q = new Query(connMgr, "SELECT * FROM settings WHERE " + PrimaryKey.WhereClause, "settings");
            key.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();

            DataRow row = Assert.Single(dt.Rows.Cast<DataRow>());
            Assert.Equal(key, new PrimaryKey(row));
            Assert.Equal(1L, (long)row["Value"]);
            Assert.Equal("TB EMPLOYEES", row["Setting"] as string);
            // NonQuery stamps the writer
            Assert.Equal(mDb.AdminKey, new PrimaryKey(row, PrimaryKey.UserField));

            // Both helpers address the row by the same key. The typed default passed to QuickQuery
            // (a null string, a null key) picks the overload, and with it the return type.
            Query.QuickUpdate(connMgr, key, "settings", "StringValue", "shown");
            Assert.Equal("shown", Query.QuickQuery(connMgr, key, "settings", "StringValue", (string)null));
            Assert.Equal(mDb.AdminKey, Query.QuickQuery(connMgr, key, "settings", "FK_Users", (PrimaryKey)null));
        }

        [Fact]
        public void TouchStampsNowThroughPKModifiedNull()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = InsertSetting(connMgr, "TB CLIENTS", 0);
            // Back-dates PK_Modified so the check after Touch can tell a new stamp from the old
            // one. It only passes if the column then holds a time within the last day.
            NonQuery nq = new NonQuery(connMgr, "UPDATE settings SET PK_Modified='2001-01-01' WHERE " + PrimaryKey.WhereClause, false);
            key.AddWhereParms(nq);
            nq.Run();
            nq.Close();

            Query.Touch(connMgr, key, "settings");

            DateTime modified = Query.QuickQuery(connMgr, key, "settings", "PK_Modified", DateTime.MinValue);
            Assert.True(modified > DateTime.Now.AddDays(-1), "PK_Modified=NULL left " + modified);
        }

        [Fact]
        public void ValuesComeBackAsTheCodeCastsThem()
        {
            ConnMgr connMgr = mDb.AdminSession();
            Query q = new Query(connMgr, "SELECT COUNT(*) FROM users", "users");
            Assert.True(q.ExecScalar() >= 1);
            // Reset reuses the same Query for a second statement. The literal 0 AS DocCount shows
            // how the driver returns an integer constant.
            q.Reset("SELECT Active, PK_Modified, FK_Divisions, 0 AS DocCount FROM users WHERE " + PrimaryKey.WhereClause);
            mDb.AdminKey.AddWhereParms(q);
            DataRow row = q.Run().Rows[0];
            q.Close();

            // These checks pin the types that code casting row values directly relies on: byte for
            // Active, DateTime for PK_Modified, and long for an integer literal.
            Assert.IsType<byte>(row["Active"]);
            Assert.True(Query.ExtractBool(row, "Active"));
            Assert.IsType<DateTime>(row["PK_Modified"]);
            Assert.IsType<long>(row["DocCount"]);
            Assert.Equal(connMgr.GetDivision(), new PrimaryKey(row, "FK_Divisions"));
        }

        [Fact]
        public void RollbackOnTheNonQuerysConnectionUndoesItsWrites()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // BEGIN, the insert and ROLLBACK all run through one NonQuery and its Reset, so all
            // three act on its connection.
            NonQuery nq = new NonQuery(connMgr, "BEGIN");
            nq.Run();
            nq.Reset("INSERT settings SET Setting=@Setting, FK_Users=@FK_Users");
            nq.AddInputParameter("@Setting", "ROLLED BACK");
            nq.AddInputParameter("@FK_Users", connMgr.UserKey);
            nq.Run();
            nq.Reset("ROLLBACK");
            nq.Run();
            nq.Close();

            // A separate Query makes the check, and zero rows shows the insert was undone.
            Query q = new Query(connMgr, "SELECT PK_Index FROM settings WHERE Setting=@Setting", "settings");
            q.AddInputParameter("@Setting", "ROLLED BACK");
            Assert.Equal(0, q.Run().Rows.Count);
            q.Close();
        }
    }
}
