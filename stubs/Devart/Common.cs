// Stand-in for Devart dotConnect for MySQL (Devart.Common, Devart.Data): the shared pieces the
// MySQL stand-in in MySql.cs builds on. Devart's provider is paid and not served; the work is done
// by the served MySqlConnector.
using System;
using System.Data.Common;

namespace Devart.Common
{
    public delegate void ConnectionLostEventHandler(object sender, ConnectionLostEventArgs e);

    public class ConnectionLostEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Lets MySqlConnection give Database and ConnectionTimeout setters on top of DbConnection's
    /// read-only ones.
    /// </summary>
    public abstract class DbConnectionBase : DbConnection
    {
        public override string Database
        {
            get { return GetDatabase(); }
        }

        public override int ConnectionTimeout
        {
            get { return GetConnectionTimeout(); }
        }

        protected abstract string GetDatabase();

        protected abstract int GetConnectionTimeout();
    }
}

namespace Devart.Data
{
    // The code only imports this namespace.
    internal static class Placeholder
    {
    }
}
