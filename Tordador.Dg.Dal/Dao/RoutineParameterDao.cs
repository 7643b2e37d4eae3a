/*
 * Reads the parameters of one routine, found by schema and name, from the catalog views and
 * returns them as Parameter objects in parameter_id order. Each call opens its own connection,
 * which the using block disposes; the reader is closed in finally. Every row is parsed field by
 * field, and DbTypeManager builds its combined type text before the item is added.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using Tordador.Dg.Bo2;

namespace Tordador.Dg.Dal.Dao
{
    public static class RoutineParameterDao
    {
        public static ObservableCollection<IDatabaseObject> GetRoutineParameters(string schema, string name)
        {
            var parameters = new ObservableCollection<IDatabaseObject>();
     
            // The baset join finds the base system type. That is either the row whose user and
            // system ids both equal the parameter's system_type_id, or, for assembly types, the
            // built-in row matching both ids; ISNULL turns no match into an empty string.
            // max_length counts bytes, so nchar and nvarchar lengths are halved into characters:
            // nvarchar(50) has max_length 100 and yields 50, while nvarchar(max) keeps -1. Objects
            // come from sys.all_objects, so system routines match by name and schema as well.
            const string queryString =
                @"
                                SELECT
                                param.name AS [Name],
                                'Server[@Name=' + quotename(CAST(
                                        serverproperty(N'Servername')
                                       AS sysname),'''') + ']' + '/Database[@Name=' + quotename(db_name(),'''') + ']' + '/StoredProcedure[@Name=' + quotename(sp.name,'''') + ' and @Schema=' + quotename(SCHEMA_NAME(sp.schema_id),'''') + ']' + '/Param[@Name=' + quotename(param.name,'''') + ']' AS [Urn],
                                usrt.name AS [DataType],
                                ISNULL(baset.name, N'') AS [SystemType],
                                CAST(CASE WHEN baset.name IN (N'nchar', N'nvarchar') AND param.max_length <> -1 THEN param.max_length/2 ELSE param.max_length END AS int) AS [Length],
                                CAST(param.precision AS int) AS [NumericPrecision],
                                CAST(param.scale AS int) AS [NumericScale],
                                param.has_default_value [HasDefaultValue],
                                param.default_value AS [DefaultValue],
                                param.is_output AS [IsOutputParameter],
                                param.is_cursor_ref AS [IsCursorParameter],
                                sp.object_id AS [IDText],
                                db_name() AS [DatabaseName],
                                param.name AS [ParamName],
                                1 AS [Number]
                                FROM
                                sys.all_objects AS sp
                                INNER JOIN sys.all_parameters AS param ON param.object_id=sp.object_id
                                LEFT OUTER JOIN sys.types AS usrt ON usrt.user_type_id = param.user_type_id
                                LEFT OUTER JOIN sys.types AS baset ON (baset.user_type_id = param.system_type_id and baset.user_type_id = baset.system_type_id) or ((baset.system_type_id = param.system_type_id) and (baset.user_type_id = param.user_type_id) and (baset.is_user_defined = 0) and (baset.is_assembly_type = 1)) 
                                WHERE
                                /*(sp.type = N'P' OR sp.type = N'RF' OR sp.type=N'PC' )
                                and*/(sp.name=@TABLE_NAME 
                                and SCHEMA_NAME(sp.schema_id)=@TABLE_SCHEMA)
                                ORDER BY
                                param.parameter_id ASC
                             ";
            var connectionManager = new ConnectionManager();
            using (SqlConnection con = connectionManager.GetConnection())
            {
                con.Open();
                // The schema parameter is added in the initializer and the name parameter just
                // after. Both are NVarChar(128), the size of sysname. SqlClient accepts the names
                // without a leading @.
                var command = new SqlCommand(queryString, con)
                                  {
                                      Parameters =
                                          {
                                              {
                                                  "TABLE_SCHEMA", SqlDbType.NVarChar,128
                                              }
                                          }
                                  };
                
                command.Parameters["TABLE_SCHEMA"].Value = schema;
                command.Parameters.Add("TABLE_NAME", SqlDbType.NVarChar,128);
                
                command.Parameters["TABLE_NAME"].Value = name;
                
                SqlDataReader dr = command.ExecuteReader();
                
                try
                {
                    if (dr != null)
                        while (dr.Read())
                        {
                            // Every field goes through ToString and then Parse. A NULL in Length,
                            // precision, scale or a bit column makes Parse throw, and the empty
                            // catch then ends reading, so the parameters gathered so far are
                            // returned. Bit columns render as "True" or "False", which bool.Parse
                            // accepts. "NAME" finds the Name column through the reader's
                            // case-insensitive fallback, and a NULL DefaultValue becomes an empty
                            // string.
                            var item = new Parameter
                                           {
                                              Name = dr["NAME"].ToString(),
                                              DataType = dr["DataType"].ToString(),
                                              SystemType = dr["SystemType"].ToString(),
                                              Length = int.Parse(dr["Length"].ToString()),
                                              NumericPrecision = int.Parse(dr["NumericPrecision"].ToString()),
                                              NumericScale = int.Parse(dr["NumericScale"].ToString()),
                                              HasDefaultValue = bool.Parse(dr["HasDefaultValue"].ToString()),
                                              DefaultValue = dr["DefaultValue"].ToString(),
                                              IsOutputParameter = bool.Parse(dr["IsOutputParameter"].ToString())
                                           };
                                        // The last argument, datetime precision, is always 0 here
                                        // because this query returns no separate datetime
                                        // precision for parameters.
                                        item.DataTypeWithLenght = DbTypeManager.GetTypeWithLenght(item.DataType, item.Length,
                                                                                       item.NumericPrecision, item.NumericScale, 0);
                                        parameters.Add(item);
                        }
                }
                catch
                {
                    
                }
                finally
                {
                    // Close runs even after a caught exception; the connection itself is released
                    // by the enclosing using block.
                    dr.Close();
                }
            }
            return parameters;
        }
    }
}
