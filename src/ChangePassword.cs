/*
 * Sets a new password for a login once both entry boxes match. It issues a MySQL SET PASSWORD for
 * that account at any host, then stores a BCrypt hash in the users table. Built without a
 * connection manager, it only checks the match and closes with OK, leaving the entry readable
 * through Password.
 */
using System;
using System.Windows.Forms;
using Devart.Data.MySql;

namespace HQ
{
	public partial class ChangePassword : Form
	{
        private ConnMgr mConnMgr;
        string mLoginName;

        public ChangePassword(ConnMgr inConnMgr, string inLoginName = null)
		{
			InitializeComponent();

            mConnMgr = inConnMgr;

            // With no name given, the connection's own login is the one changed.
            mLoginName = inLoginName ?? mConnMgr.LoginName;
        }

        public ChangePassword()
        {
            InitializeComponent();

            mConnMgr = null;
        }

        public string Password
        {
            get { return t_Password1.Text; }
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the value stays inside a quoted MySQL literal;
        /// null becomes empty.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            if (value == null)
                return "";
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

		private void b_Save_Click(object sender, EventArgs e)
		{
			if (String.Compare (t_Password1.Text, t_Password2.Text) != 0) {
				MessageBox.Show (this, "Passwords do not match.  Please re-enter.");
				return;
			}

            if (mConnMgr != null)
            {
                string sql = "SET PASSWORD FOR '" + EscapeSqlLiteral(mLoginName) + "'@'%' = PASSWORD('" + EscapeSqlLiteral(t_Password1.Text) + "')";

                NonQuery q = new NonQuery(mConnMgr, sql);
                q.Exec();
                q.Close();

                // Keeps the stored credential current when the changed account is the one
                // connected.
                if (mConnMgr.LoginName == mLoginName)
                {
                    mConnMgr.LoginPassword = t_Password1.Text;
                }

                string b = BCrypt.Net.BCrypt.HashPassword(t_Password1.Text);

                sql = @"UPDATE users 
                        SET UserPassword=@UserPassword 
                        WHERE LoginName=@LoginName";

                NonQuery q2 = new NonQuery(mConnMgr, sql);
                q2.AddInputParameter("@LoginName", mLoginName);
                q2.AddInputParameter("@UserPassword", b);
                q2.Run();
                q2.Close(); 
            }

            DialogResult = DialogResult.OK;
            this.Close();
        }
	}
}
