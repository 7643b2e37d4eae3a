/*
 * Lists the primary, unique and foreign keys of one table as Key objects sorted by name. One query
 * unions sys.key_constraints with sys.foreign_keys, both filtered by the table's object id, and
 * each row's two-character type code picks the KeyType.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Dal.Dao
{
    public static class KeyDao
    {
        public static ObservableCollection<IDatabaseObject> GetKeys(string schemaName, string tableName)
        {
            var keys = new ObservableCollection<IDatabaseObject>();
            // object_id resolves the "schema.table" text built below. If that text resolves to
            // nothing, it returns NULL, no row matches, and an empty collection comes back. ORDER
            // BY applies to the whole union, so keys of every kind are interleaved alphabetically.
            const string queryString = @"select
                                                object_id,
                                                name,
                                                type
                                            from
                                                sys.key_constraints
                                            where
	                                            parent_object_id = object_id(@parentName)
                                            union all
                                            select
	                                            object_id,
	                                            name,
	                                            type
                                            from
	                                            sys.foreign_keys
                                            where
                                                parent_object_id = object_id(@parentName)
                                            order by name";
            var connectionManager = new ConnectionManager();
            using (SqlConnection con = connectionManager.GetConnection())
            {
                con.Open();
                var command = new SqlCommand(queryString, con)
                {
                    Parameters =
                        {
                            {
                                "parentName", SqlDbType.NVarChar,128
                            }
                        }
                };

                // The two parts are joined with a dot and no brackets; for example, dbo and Orders
                // give dbo.Orders.
                command.Parameters["parentName"].Value = string.Format("{0}.{1}", schemaName, tableName);

                SqlDataReader dr = command.ExecuteReader();

                // If any row fails to parse, the empty catch stops reading and the keys already
                // added are returned. The finally block still closes the reader.
                try
                {
                    while (dr.Read())
                    {
                        var key = new Key
                                      {
                                          Id = int.Parse(dr["object_id"].ToString()),
                                          Name = dr["name"].ToString(),
                                          TableSchema = schemaName,
                                          TableName = tableName
                                      };
                        // The type column is char(2), so foreign keys arrive as "F " with a
                        // trailing space. "PK" and any other code fall through to PK.
                        switch (dr["type"].ToString())
                        {
                            case "F ":
                                key.KeyType = KeyTypeEnum.F;
                                break;
                            case "UQ":
                                key.KeyType = KeyTypeEnum.UQ;
                                break;
                            default:
                                key.KeyType = KeyTypeEnum.PK;
                                break;
                        }
                        // InitializeBaseEp runs only after Id, Name, the table names and KeyType
                        // are all set.
                        key.InitializeBaseEp();
                        keys.Add(key);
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
            return keys;
        }
    }
}
