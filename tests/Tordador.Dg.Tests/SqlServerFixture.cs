/*
 * Serves the test database over TDS in the same process for the tests in the SqlServer collection,
 * which xUnit creates once and disposes after the last of them. The constructor starts the server
 * on port 0 and builds the address from the port it reports; Connect then stores that address with
 * a login in the ConnectionData instance before LoadDatabase asks DatabaseObjectLoader to fill a
 * new Database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SqlServerStandIn;
using Tordador.Dg.Bll;
using Tordador.Dg.Bo2;
using Tordador.Dg.Cfg.Bo;
using Tordador.Dg.Dal;
using Xunit;

namespace Tordador.Dg.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in in-process on a free loopback port with Data/testdb.json and
    /// points the project's ConnectionData at it with a SQL login.
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        public const string Password = "Test#1";
        private readonly TdsServer server;

        public SqlServerFixture()
        {
            server = new TdsServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "testdb.json"));
            // Port 0 lets Start pick a free port, and the returned port is joined to the host with
            // a comma, the SQL Server address form.
            Server = "127.0.0.1," + server.Start(0);
            Connect(Password);
        }

        public string Server { get; private set; }

        /// <summary>
        /// Connect replaces the shared connection data, so a test that passes another password
        /// changes it for every test that runs after it in the collection.
        /// </summary>
        public void Connect(string password)
        {
            ConnectionData.Instance.Data = new ConnDataStruct { Server = Server, Login = "tester", Password = password, Database = "TestDb" };
        }

        public static Database LoadDatabase()
        {
            var db = new Database { Name = "TestDb" };
            db.InitializeBaseEp();
            DatabaseObjectLoader.Load(db);
            return db;
        }

        public static T Find<T>(IEnumerable<IDatabaseObject> objects, string name) where T : IDatabaseObject
        {
            // Single throws unless exactly one object of type T has that name.
            return objects.OfType<T>().Single(o => o.Name == name);
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
