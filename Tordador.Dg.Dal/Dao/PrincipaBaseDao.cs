/*
 * Lists database principals of one type, narrowed by the fixed-role flag and excluding public, as
 * Role objects sorted by name. Each item carries the connection's current database name and is
 * initialized before it is added.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Dal.Dao
{
    public static class PrincipaBaseDao
    {
        public static ObservableCollection<IDatabaseObject> GetPrincipals(PrincipalTypeEnum principalType, bool isFixedRole)
        {
            var principals = new ObservableCollection<IDatabaseObject>();
            string queryString =
                @"select
	                                            name
                                            from
	                                            sys.database_principals
                                            where
	                                            type = @principalType
	                                            and is_fixed_role = @isFixedRole
                                                and name != 'public'
                                            order by name
                                            ";
            var connectionManager = new ConnectionManager();
            using (SqlConnection con = connectionManager.GetConnection())
            {
                con.Open();
                var command = new SqlCommand(queryString, con)
                {
                    Parameters =
                        {
                            {
                                "principalType", SqlDbType.NVarChar,128
                            }
                        }
                };
                
                // ToString sends the enum member's name as text, and that text is what the type
                // filter compares.
                command.Parameters["principalType"].Value = principalType.ToString();

                command.Parameters.Add("isFixedRole", SqlDbType.Bit, 1);
                // The flag is sent as a bit: true keeps only fixed roles and false keeps only the
                // others.
                command.Parameters["isFixedRole"].Value = isFixedRole;

                SqlDataReader dr = command.ExecuteReader();

                // Any exception while reading ends the loop without being reported, and the
                // principals already added are returned. The finally block still closes the
                // reader.
                try
                {
                    if (dr != null)
                        while (dr.Read())
                        {
                            string name = dr["name"].ToString();
                            PrincipalBase item = principalType == PrincipalTypeEnum.R ?
                                new Role() : new Role();
                            // con.Database reports the open connection's current database,
                            // normally the InitialCatalog taken from ConnectionData.
                            item.DatabaseName = con.Database;
                            item.Name = name;
                            item.InitializeBaseEp();
                            principals.Add(item);
                        }
                }
                catch
                {
                }
                finally
                {
                    dr.Close();
                }
            }
            return principals;
        }
    }
}
