/*
 * Keeps one process-wide set of connection settings, created on first access of Instance, which
 * ConnectionManager reads every time it builds a connection.
 */
using Tordador.Dg.Cfg;
using Tordador.Dg.Cfg.Bo;

namespace Tordador.Dg.Dal
{
    public class ConnectionData
    {
        public bool IsLoaded;
        /// <summary>
        /// Must be assigned before any connection is built, since ConnectionManager reads its
        /// properties directly.
        /// </summary>
        public IConnDataStruct Data;

        private static ConnectionData connectionData;

        private ConnectionData()
        {
        }

        public static ConnectionData Instance
        {
            get
            {
                if (connectionData == null)
                {
                    connectionData = new ConnectionData();
                }
                return connectionData;
            }
        }
    }
}
