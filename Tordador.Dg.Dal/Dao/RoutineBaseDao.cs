/*
 * Lists routines of one kind in the connection's current database, filtered by the is_ms_shipped
 * flag. The requested kind decides both the type codes spliced into the query by
 * RoutineTypeConverter.ToSqlString and the class built for each row, so every result from one call
 * has the same class. Rows are ordered by schema id and then by name. Each object takes its
 * database name from the open connection.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Dal.Dao
{
    public static class RoutineBaseDao
    {      
        public static ObservableCollection<IDatabaseObject> GetRoutines(RoutineTypeEnum routineType, bool isMsShipped)
        {
            var result = new ObservableCollection<IDatabaseObject>();

            // DATA_TYPE is TABLE for the table-valued types. Otherwise it is the type of parameter
            // 0, which sys.parameters uses for a function's return value. The LEFT JOIN keeps
            // routines that have no such row, such as procedures; their type comes back NULL.
            string strSql = string.Format(@"
                                SELECT
	                                SCHEMA_NAME(o.schema_id)	AS ROUTINE_SCHEMA,
	                                o.name						AS ROUTINE_NAME,
                                    o.is_ms_shipped,
	                                convert(sysname, CASE
		                                WHEN o.type IN ('TF', 'IF', 'FT') THEN N'TABLE'
		                                ELSE ISNULL(type_name(c.system_type_id),
			                                type_name(c.user_type_id)) END)		AS DATA_TYPE,
		                                object_definition(o.object_id)	AS ROUTINE_DEFINITION,
	                                convert(nvarchar(20), o.type)	AS ROUTINE_TYPE
                                FROM
	                                sys.all_objects o LEFT JOIN sys.parameters c 
	                                ON (c.object_id = o.object_id AND c.parameter_id = 0)
                                WHERE
                                    o.is_ms_shipped = @IS_MS_SHIPPED and
	                                o.type IN ({0}) 
                                ORDER BY o.schema_id, o.name
                            ", RoutineTypeConverter.ToSqlString(routineType));

            var cm = new ConnectionManager();
            using (SqlConnection conn = cm.GetConnection())
            {
                conn.Open();

                var command = new SqlCommand(strSql, conn);

                // is_ms_shipped is compared as a bit, so one call returns either shipped routines
                // or user routines, never both.
                command.Parameters.Add("IS_MS_SHIPPED", SqlDbType.Bit);
                command.Parameters["IS_MS_SHIPPED"].Value = isMsShipped;

                SqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // The switch is on the requested kind, not on each row's own type; any other
                    // enum value reads the rows but adds nothing.
                    switch (routineType)
                    {
                        case RoutineTypeEnum.StoredProcedure:
                            // The bit column reads back as True or False, which bool.Parse
                            // accepts. It is asked for as IS_MS_SHIPPED and found by the reader's
                            // case-insensitive name lookup.
                            StoredProcedure sp = new StoredProcedure()
                            {
                                DatabaseName = conn.Database,
                                SchemaName = reader["ROUTINE_SCHEMA"].ToString(),
                                Name = reader["ROUTINE_NAME"].ToString(),
                                DataType = reader["DATA_TYPE"].ToString(),
                                Definition = reader["ROUTINE_DEFINITION"].ToString(),
                                IsMsShipped = bool.Parse(reader["IS_MS_SHIPPED"].ToString())
                            };

                            sp.InitializeBaseEp();
                            result.Add(sp);
                            break;

                        case RoutineTypeEnum.TableFunction:
                            TableFunction tf = new TableFunction()
                            {
                                DatabaseName = conn.Database,
                                SchemaName = reader["ROUTINE_SCHEMA"].ToString(),
                                Name = reader["ROUTINE_NAME"].ToString(),
                                DataType = reader["DATA_TYPE"].ToString(),
                                Definition = reader["ROUTINE_DEFINITION"].ToString(),
                                IsMsShipped = bool.Parse(reader["IS_MS_SHIPPED"].ToString())
                            };

                            tf.InitializeBaseEp();
                            result.Add(tf);
                            break;

                        case RoutineTypeEnum.SclarFunction:
                            ScalarFunction sf = new ScalarFunction()
                            {
                                DatabaseName = conn.Database,
                                SchemaName = reader["ROUTINE_SCHEMA"].ToString(),
                                Name = reader["ROUTINE_NAME"].ToString(),
                                DataType = reader["DATA_TYPE"].ToString(),
                                Definition = reader["ROUTINE_DEFINITION"].ToString(),
                                IsMsShipped = bool.Parse(reader["IS_MS_SHIPPED"].ToString())
                            };

                            sf.InitializeBaseEp();
                            result.Add(sf);
                            break;
                    }
                }


                reader.Close();
            }

            return result;
        }
    }
}
