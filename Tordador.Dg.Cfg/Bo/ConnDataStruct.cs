/*
 * Plain connection data. The strings start empty, not null, because ConnectionManager hands each
 * of them to SqlConnectionStringBuilder, whose setters refuse null.
 */
namespace Tordador.Dg.Cfg.Bo
{
    public class ConnDataStruct : IConnDataStruct
    {
        public ConnDataStruct()
        {
            Server = string.Empty;
            Login = string.Empty;
            Password = string.Empty;
            Database = string.Empty;
        }

        public string Server { get; set; }
        public bool TrustedConnection { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Database { get; set; }
        public bool RememberPassword { get; set; }
    }
}
