/*
 * Lists the result columns of one table-valued function, found by schema and name, in column
 * order. A single catalog query returns metadata shaped like INFORMATION_SCHEMA columns. Each row
 * becomes a Column whose size fields default to 0 when NULL. Its display type comes from
 * DbTypeManager.GetTypeWithLenght, and its base extended property is initialised before it is
 * added. An exception while reading ends the loop without an error, and the columns collected so
 * far are returned.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using Tordador.Dg.Bo2;

namespace Tordador.Dg.Dal.Dao
{
    public static class RoutineColumnDao
    {
        public static ObservableCollection<IDatabaseObject> GetRoutineColumns(string TableSchema, string TableName)
        {
            ObservableCollection<IDatabaseObject> columns = new ObservableCollection<IDatabaseObject>();

            // Only the object types TF, IF and FT match, so procedures, scalar functions, tables
            // and views return no columns. schema_id() resolves the schema name on the server; an
            // unknown schema gives NULL and therefore no rows.
            string strSql = @"
                            select
	                            c.name										AS COLUMN_NAME,
	                            c.column_id									AS ORDINAL_POSITION,
	                            convert(varchar(3),
		                            CASE WHEN c.is_nullable = 1 THEN 'YES'
		                            ELSE 'NO' END)							AS IS_NULLABLE,
	                            ISNULL(type_name(c.system_type_id), t.name)	AS DATA_TYPE,
	                            ColumnProperty(c.object_id, c.name, 'charmaxlen')	AS CHARACTER_MAXIMUM_LENGTH,
	                            convert(tinyint, CASE -- int/decimal/numeric/real/float/money
		                            WHEN c.system_type_id IN (48, 52, 56, 59, 60, 62, 106, 108, 122, 127) THEN c.precision
		                            END)											AS NUMERIC_PRECISION,
	                            convert(int, CASE	-- datetime/smalldatetime
		                            WHEN c.system_type_id IN (40, 41, 42, 43, 58, 61) THEN NULL
		                            ELSE odbcscale(c.system_type_id, c.scale) END)	AS NUMERIC_SCALE,
	                            convert(smallint, CASE -- datetime/smalldatetime
		                            WHEN c.system_type_id IN (40, 41, 42, 43, 58, 61) THEN odbcscale(c.system_type_id, c.scale) END)
														                            AS DATETIME_PRECISION
                            from
	                            sys.all_objects o inner join sys.all_columns c ON c.object_id = o.object_id
	                            left join sys.types t on c.user_type_id = t.user_type_id
                            where
	                            o.type IN ('TF','IF', 'FT')
	                            and o.schema_id = schema_id(@TABLE_SCHEMA)
	                            and o.name = @TABLE_NAME 
                            order by
	                            c.column_id
                            ";

            var cm = new ConnectionManager();
            using (SqlConnection conn = cm.GetConnection())
            {
                conn.Open();

                SqlCommand command = new SqlCommand(strSql, conn);

                // Both parameters are typed nvarchar(128), the size of a sysname, and bound by
                // name to @TABLE_SCHEMA and @TABLE_NAME.
                command.Parameters.Add("TABLE_SCHEMA", SqlDbType.NVarChar, 128);
                command.Parameters["TABLE_SCHEMA"].Value = TableSchema;

                command.Parameters.Add("TABLE_NAME", SqlDbType.NVarChar, 128);
                command.Parameters["TABLE_NAME"].Value = TableName;

                SqlDataReader reader = command.ExecuteReader();

                try
                {
                    while (reader.Read())
                    {
                        // IS_NULLABLE arrives as the text YES or NO, and only YES maps to true.
                        // Each of the four size columns can be NULL, and then it becomes 0.
                        // Otherwise the value is printed and parsed back. For example, a
                        // charmaxlen of 50 gives CharacterMaximunLength 50, and a NULL precision
                        // gives NumericPrecision 0.
                        var newCol = new Column()
                        {
                            Name = reader["COLUMN_NAME"].ToString(),
                            OrdinalPosition = reader["ORDINAL_POSITION"].ToString(),
                            IsNullable = reader["IS_NULLABLE"].ToString() == "YES",
                            DataType = reader["DATA_TYPE"].ToString(),
                            CharacterMaximunLength = int.Parse((reader["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value ? reader["CHARACTER_MAXIMUM_LENGTH"] : 0).ToString()),
                            NumericPrecision = int.Parse((reader["NUMERIC_PRECISION"] != DBNull.Value ? reader["NUMERIC_PRECISION"] : 0).ToString()),
                            NumericScale = int.Parse((reader["NUMERIC_SCALE"] != DBNull.Value ? reader["NUMERIC_SCALE"] : 0).ToString()),
                            DatetimePrecision = int.Parse((reader["DATETIME_PRECISION"] != DBNull.Value ? reader["DATETIME_PRECISION"] : 0).ToString())
                        };

                        // The display type is derived after the object is built, from the parsed
                        // values, so NULL sizes reach it as 0.
                        newCol.DataTypeWithLenght = DbTypeManager.GetTypeWithLenght(
                            newCol.DataType,
                            newCol.CharacterMaximunLength,
                            newCol.NumericPrecision,
                            newCol.NumericScale,
                            newCol.DatetimePrecision);

                        newCol.InitializeBaseEp();

                        columns.Add(newCol);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The finally block closes the reader even when a row fails; the using block
                    // closes the connection.
                    reader.Close();
                }
            }

            return columns;
        }
    }
}
