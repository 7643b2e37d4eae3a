/*
 * Connection data shared by the login dialog, ConnectionManager and SettingsManager.
 */
namespace Tordador.Dg.Cfg
{
    public interface IConnDataStruct
    {
        string Server { get; set; }
        bool TrustedConnection { get; set; }
        string Login { get; set; }
        string Password { get; set; }
        string Database { get; set; }
        bool RememberPassword { get; set; }
    }
}
