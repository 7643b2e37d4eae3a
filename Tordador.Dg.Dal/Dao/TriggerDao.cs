/*
 * Lists the triggers defined on one table, with each trigger's definition text. Triggers are
 * joined to their parent object through sys.triggers.parent_id, and the table is matched by name
 * within the schema that schema_id() resolves. Each Trigger takes its table name and schema from
 * the arguments rather than from the row, and gets its base extended property initialised. An
 * exception while reading ends the loop and returns what was collected.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using Tordador.Dg.Bo2;

namespace Tordador.Dg.Dal.Dao
{
    public static class TriggerDao
    {
        public static ObservableCollection<IDatabaseObject> GetTriggers(string TableSchema, string TableName)
        {
            ObservableCollection<IDatabaseObject> triggers = new ObservableCollection<IDatabaseObject>();

            // schema_name is echoed from the parameter, not read from the catalog, and sys.objects
            // limits the match to the current database.
            string strSql = @"
                                select
	                                @schema_name as schema_name,
	                                o.name as table_name,
	                                t.name as trigger_name,
                                    object_definition(t.object_id)	as routine_definition
                                 from
	                                sys.objects o
	                                inner join sys.triggers t
	                                on o.object_id = t.parent_id
                                 where
	                                o.name = @table_name
	                                and o.schema_id = schema_id(@schema_name)
                                 order by o.name
                            ";

            var cm = new ConnectionManager();
            using (SqlConnection conn = cm.GetConnection())
            {
                conn.Open();

                SqlCommand command = new SqlCommand(strSql, conn);

                command.Parameters.Add("schema_name", SqlDbType.NVarChar, 128);
                command.Parameters["schema_name"].Value = TableSchema;
                command.Parameters.Add("table_name", SqlDbType.NVarChar, 128);
                command.Parameters["table_name"].Value = TableName;

                SqlDataReader reader = command.ExecuteReader();

                try
                {
                    while (reader.Read())
                    {
                        Trigger t = new Trigger();
                        t.Name = reader["trigger_name"].ToString();
                        t.TableName = TableName;
                        t.TableSchema = TableSchema;
                        t.Definition = reader["routine_definition"].ToString();

                        t.InitializeBaseEp();
                        triggers.Add(t);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    reader.Close();
                }
            }

            return triggers;
        }
    }
}
