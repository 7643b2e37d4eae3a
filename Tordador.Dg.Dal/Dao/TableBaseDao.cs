/*
 * Reads tables and views from the catalog, and fetches sample rows and row counts for a single
 * table. GetTables picks one object type, optionally filters by the shipped flag, and maps rows to
 * Table or View objects in schema-id and name order. GetDataTableSample runs a statement template
 * from the caller filled with a schema and a name. GetTotalRows sums partition row counts. Each
 * method opens its own connection.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Dal.Dao
{
    public static class TableBaseDao
    {
        public static ObservableCollection<IDatabaseObject> GetTables(TableTypeEnum tableType, bool? isMsShipped)
        {
            ObservableCollection<IDatabaseObject> result = new ObservableCollection<IDatabaseObject>();
            string strSql = "";

            // With no flag value the is_ms_shipped condition is left out, so shipped and user
            // objects are both returned; the two SQL texts differ only in that condition.
            if (isMsShipped.HasValue)
            {
                strSql =
                "select " +
                    "SCHEMA_NAME(schema_id) TABLE_SCHEMA, " +
                    "name TABLE_NAME, " +
                    "OBJECT_DEFINITION(object_id) as VIEW_DEFINITION, " +
                    "is_ms_shipped " +
                "from " +
                    "sys.all_objects " +
                "where " +
                    "type = @TABLE_TYPE and is_ms_shipped = @IS_MS_SHIPPED " +
                "order by " +
                    "schema_id, name";
            }
            else
            {
                strSql =
                "select " +
                    "SCHEMA_NAME(schema_id) TABLE_SCHEMA, " +
                    "name TABLE_NAME, " +
                    "OBJECT_DEFINITION(object_id) as VIEW_DEFINITION, " +
                    "is_ms_shipped " +
                "from " +
                    "sys.all_objects " +
                "where " +
                    "type = @TABLE_TYPE " +
                "order by " +
                    "schema_id, name";
            }
            
            var cm = new ConnectionManager();
            using (SqlConnection conn = cm.GetConnection())
            {
                conn.Open();

                var command = new SqlCommand(strSql, conn);

                command.Parameters.Add("TABLE_TYPE", SqlDbType.NVarChar, 128);
                // TableTypeConverter.AllObjectTypeToUiString turns the enum into the code that is
                // compared with sys.all_objects.type.
                command.Parameters["TABLE_TYPE"].Value = TableTypeConverter.AllObjectTypeToUiString(tableType);

                // IS_MS_SHIPPED is added only in the case where the SQL text refers to it,
                // matching the branch above.
                if (isMsShipped.HasValue)
                {
                    command.Parameters.Add("IS_MS_SHIPPED", SqlDbType.Bit);
                    command.Parameters["IS_MS_SHIPPED"].Value = isMsShipped.Value;
                }

                var reader = command.ExecuteReader();

                while (reader.Read())
                {
                    string schemaName = reader["TABLE_SCHEMA"].ToString();
                    string tableName = reader["TABLE_NAME"].ToString();
                    string definition;
                    // Tables never keep their OBJECT_DEFINITION and get the fixed text instead;
                    // views and system views keep the server's definition.
                    if (tableType == TableTypeEnum.Table)
                    {
                        definition = "TableBase: Scripting is disabled";
                    }
                    else
                    {
                        definition = reader["VIEW_DEFINITION"].ToString();
                    }

                    TableBase refTable;
                    // SystemView also builds a View, and any value not listed falls back to Table.
                    switch (tableType)
                    {
                        case TableTypeEnum.Table:
                            refTable = new Table();
                            break;
                        case TableTypeEnum.View:
                            refTable = new View();
                            break;
                        case TableTypeEnum.SystemView:
                            refTable = new View();
                            break;
                        default:
                            refTable = new Table();
                            break;
                    }

                    refTable.DatabaseName = conn.Database;
                    refTable.SchemaName = schemaName;
                    refTable.Name = tableName;
                    refTable.InitializeBaseEp();
                    refTable.Definition = definition;
                    // is_ms_shipped is selected in both SQL texts, so this read works whether or
                    // not the filter was applied.
                    refTable.IsMsShipped = bool.Parse(reader["IS_MS_SHIPPED"].ToString());
                    result.Add(refTable);
                }

                reader.Close();
            }

            return result;
        }

        public static DataTable GetDataTableSample(string tableSchema, string tableName, string statement)
        {
            // A null or empty schema name or table name returns null without opening a connection.
            if (
                (string.IsNullOrEmpty(tableName)) ||
                (string.IsNullOrEmpty(tableSchema)))
            {
                return null;
            }

            DataTable dtTable = new DataTable();
            // statement is a composite format string where {0} is the schema and {1} the table.
            // For example, select top 10 * from [{0}].[{1}] with dbo and Orders runs select top 10
            // * from [dbo].[Orders]. A closing bracket in a name is doubled, as quotename does.
            string strSQL = string.Format(statement, tableSchema.Replace("]", "]]"), tableName.Replace("]", "]]"));
            var cm = new ConnectionManager();
            using (SqlConnection conn = cm.GetConnection())
            {
                conn.Open();
                SqlDataAdapter adapt = new SqlDataAdapter();
                adapt.SelectCommand = new SqlCommand(strSQL, conn);
                // Fill loads every row the statement returns into the new DataTable.
                adapt.Fill(dtTable);
            }

            return dtTable;
        }

        public static int? GetTotalRows(string tableSchema, string tableName)
        {
            int totalRows = 0;
            // Only empty names return null; every other outcome returns a number.
            if (
                (string.IsNullOrEmpty(tableName)) ||
                (string.IsNullOrEmpty(tableSchema)))
            {
                return null;
            }

            // Only index_id 0 and 1, the heap or the clustered index, are summed, so rows are
            // counted once even when nonclustered indexes exist. With three partitions of 100, 200
            // and 50 rows, the result is 350. quotename builds the bracketed schema.name on the
            // server, so names that contain dots or spaces still resolve.
            string countSQL =
            @"select
	            ps.object_id,
	            sum(case when (ps.index_id < 2) then row_count else 0 end) as [rows]
            from
	            sys.dm_db_partition_stats ps
            where
	            object_id = object_id(quotename(@TABLE_SCHEMA) + N'.' + quotename(@TABLE_NAME))
            group by ps.object_id";

            var cm = new ConnectionManager();
            using (SqlConnection conn = cm.GetConnection())
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(countSQL, conn);
                cmd.Parameters.Add("TABLE_SCHEMA", SqlDbType.NVarChar, 128);
                cmd.Parameters["TABLE_SCHEMA"].Value = tableSchema;
                cmd.Parameters.Add("TABLE_NAME", SqlDbType.NVarChar, 128);
                cmd.Parameters["TABLE_NAME"].Value = tableName;
                SqlDataReader rdr = cmd.ExecuteReader();

                // An unknown table yields no row, so totalRows stays 0; a known table yields one
                // grouped row.
                while (rdr.Read())
                {
                    totalRows = int.Parse(rdr["rows"].ToString());
                }
            }

            return totalRows;
        }
    }
}
