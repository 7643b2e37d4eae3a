/*
 * Builds SqlClient and SMO connections from the shared ConnectionData settings, and turns a
 * connection string back into those settings. Every call returns a new connection that is not yet
 * open; the caller opens and disposes it.
 */
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;
using Tordador.Dg.Cfg;
using Tordador.Dg.Cfg.Bo;

namespace Tordador.Dg.Dal
{
    public class ConnectionManager
    {
        public SqlConnection GetConnection()
        {
            return GetNewConnection();
        }

        public ServerConnection GetSmoConnection()
        {
            SqlConnection con = GetNewConnection();
            // The SMO ServerConnection wraps the unopened SqlConnection, so it targets the same
            // server, login and catalog.
            return new ServerConnection(con);
        }

        public bool TryConnection()
        {
            // Any exception from building or opening the connection returns false, including a bad
            // server name, a rejected login or the 10-second timeout. The using block disposes the
            // connection at once, which returns it to the pool.
            try
            {
                using (SqlConnection dbConnection = GetNewConnection())
                {
                    dbConnection.Open();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        private SqlConnection GetNewConnection()
        {
            // Data is read on each call, so a change to it applies to the next connection.
            IConnDataStruct newData = ConnectionData.Instance.Data;
            // When IntegratedSecurity is true, SqlClient ignores UserID and Password.
            // PersistSecurityInfo false keeps the password out of the ConnectionString once the
            // connection is open.
            return
                new SqlConnection(new SqlConnectionStringBuilder
                                      {
                                          DataSource = newData.Server,
                                          IntegratedSecurity = newData.TrustedConnection,
                                          UserID = newData.Login,
                                          Password = newData.Password,
                                          InitialCatalog = newData.Database,
                                          ConnectTimeout = 10,
                                          PersistSecurityInfo = false,
                                          ApplicationName = SettingsManager.AssemblyProduct,
                                          Pooling = true,
                                          MaxPoolSize = 250
                                      }.ConnectionString);
        }

        public IConnDataStruct StringToConnDataStruct(string connString)
        {
            // Only server, security mode, login, password and catalog are carried over. Other
            // keys, such as timeouts or pooling, are dropped.
            var sb = new SqlConnectionStringBuilder {ConnectionString = connString};
            return new ConnDataStruct
                       {
                           Server = sb.DataSource,
                           TrustedConnection = sb.IntegratedSecurity,
                           Login = sb.UserID,
                           Password = sb.Password,
                           Database = sb.InitialCatalog
                       };
        }
    }
}
