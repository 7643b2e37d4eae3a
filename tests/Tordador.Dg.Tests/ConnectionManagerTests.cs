/*
 * Checks ConnectionManager against the shared SQL Server fixture. One test logs in first with the
 * fixture's password and then with a wrong one. The other parses a connection string into its
 * parts.
 */
using Tordador.Dg.Dal;
using Xunit;

namespace Tordador.Dg.Tests
{
    [Collection("SqlServer")]
    public class ConnectionManagerTests
    {
        private readonly SqlServerFixture server;

        public ConnectionManagerTests(SqlServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void TryConnectionTellsARightLoginFromAWrongPassword()
        {
            try
            {
                Assert.True(new ConnectionManager().TryConnection());

                // Connect changes the login that a new ConnectionManager uses, so the next
                // TryConnection must fail.
                server.Connect("wrong");
                Assert.False(new ConnectionManager().TryConnection());
            }
            finally
            {
                // Restores the right password even if an assertion throws, because the other tests
                // in the "SqlServer" collection reuse the same fixture login.
                server.Connect(SqlServerFixture.Password);
            }
        }

        [Fact]
        public void ConnectionStringBecomesConnectionData()
        {
            var data = new ConnectionManager().StringToConnDataStruct("Data Source=127.0.0.1,1433;User ID=sa;Password=p;Initial Catalog=Shop;Connect Timeout=3");

            Assert.Equal("127.0.0.1,1433", data.Server);
            Assert.False(data.TrustedConnection);
            Assert.Equal("sa", data.Login);
            Assert.Equal("p", data.Password);
            Assert.Equal("Shop", data.Database);
        }
    }
}
