/*
 * Stand-in for SMO's ServerConnection (Microsoft.SqlServer.Management.Common): the served SMO
 * packages take Microsoft.Data.SqlClient's connection, so this keeps the System.Data.SqlClient
 * connection it is given, which is all ConnectionManager.GetSmoConnection asks of it.
 */
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        private readonly SqlConnection sqlConnection;

        public ServerConnection(SqlConnection sqlConnection)
        {
            this.sqlConnection = sqlConnection;
        }
    }
}
