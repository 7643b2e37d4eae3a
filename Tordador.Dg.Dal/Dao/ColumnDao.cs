/*
 * Reads every column of one table or view, with type details and key membership, in ordinal order
 * and returns them as Column objects. One query joins the catalog column rows with two CTEs that
 * flag primary-key and foreign-key columns. The reader loop turns NULL numerics into 0, builds the
 * combined type text with DbTypeManager and initializes each item.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using Tordador.Dg.Bo2;

namespace Tordador.Dg.Dal.Dao
{
    public static class ColumnDao
    {
        public static ObservableCollection<IDatabaseObject> GetColumns(string tableSchema, string tableName)
        {
            var columns = new ObservableCollection<IDatabaseObject>();
            // The leading semicolon ends any previous statement, so WITH starts a new one as a CTE
            // requires. pk takes the columns of each key constraint's unique index on user tables,
            // and the outer join keeps only type PK, so unique-constraint columns and view columns
            // get IS_PRIMARY_KEY 0. DISTINCT in fk lists a column once even if several foreign
            // keys use it, and its char(2) 'F ' equals 'F' because trailing spaces are ignored.
            // DATA_TYPE prefers the name of the system type id and falls back to the user type's
            // name.
            const string queryString =
                @";with pk as -- columns that are used in PK's
                                (
	                                SELECT
		                                k.type,
		                                k.type_desc,
		                                SCHEMA_NAME(t.schema_id)		AS TABLE_SCHEMA,
		                                t.name					AS TABLE_NAME,
		                                col_name(c.object_id, c.column_id)	AS COLUMN_NAME
	                                FROM
		                                sys.key_constraints k JOIN sys.index_columns c
			                                ON c.object_id = k.parent_object_id
			                                AND c.index_id = k.unique_index_id
		                                JOIN sys.tables t ON t.object_id = k.parent_object_id
                                ), fk as -- columns that are used in FK's
                                (SELECT
                                    distinct
	                                f.type,
	                                f.type_desc,
	                                SCHEMA_NAME(p.schema_id)		AS TABLE_SCHEMA,
	                                p.name					AS TABLE_NAME,
	                                col_name(k.parent_object_id, k.parent_column_id)
						                                AS COLUMN_NAME
                                FROM
	                                sys.foreign_keys f JOIN sys.foreign_key_columns k
		                                ON k.constraint_object_id = f.object_id
	                                JOIN sys.tables	p ON p.object_id = f.parent_object_id)
                                select c.name as COLUMN_NAME,
                                    o.is_ms_shipped,
                                    ColumnProperty(c.object_id, c.name, 'ordinal')		AS ORDINAL_POSITION,
                                    c.IS_NULLABLE,
                                    ISNULL(type_name(c.system_type_id), t.name)		AS DATA_TYPE,
                                    ColumnProperty(c.object_id, c.name, 'charmaxlen')	AS CHARACTER_MAXIMUM_LENGTH,
                                    convert(tinyint, CASE -- int/decimal/numeric/real/float/money
		WHEN c.system_type_id IN (48, 52, 56, 59, 60, 62, 106, 108, 122, 127) THEN c.precision
		END)										AS NUMERIC_PRECISION,
                                    	convert(int, CASE	-- datetime/smalldatetime
		WHEN c.system_type_id IN (40, 41, 42, 43, 58, 61) THEN NULL
		ELSE odbcscale(c.system_type_id, c.scale) END)	AS NUMERIC_SCALE,
                                    	convert(smallint, CASE -- datetime/smalldatetime
		WHEN c.system_type_id IN (40, 41, 42, 43, 58, 61) THEN odbcscale(c.system_type_id, c.scale) END)	AS DATETIME_PRECISION,
                                    (case when pk.type_desc is null then 0 else 1 end) as IS_PRIMARY_KEY,
                                    (case when fk.type_desc is null then 0 else 1 end ) as IS_FOREIGN_KEY

                                from sys.all_objects o INNER JOIN sys.all_columns c on o.object_id = c.object_id

                                left join pk on o.schema_id = schema_id(pk.TABLE_SCHEMA) and o.name = pk.TABLE_NAME
                                and c.name = pk.COLUMN_NAME and pk.type ='PK'

                                left join fk on o.schema_id = schema_id(fk.TABLE_SCHEMA) and o.name = fk.TABLE_NAME
                                and c.name = fk.COLUMN_NAME and fk.type ='F'
                                left join sys.types t ON c.user_type_id = t.user_type_id

                                where
                                    o.schema_id = schema_id(@TABLE_SCHEMA)
                                    and o.name= @TABLE_NAME
                                order by
                                    ColumnProperty(c.object_id, c.name, 'ordinal')

                            ";
            var connectionManager = new ConnectionManager();
            using (SqlConnection con = connectionManager.GetConnection())
            {
                con.Open();
                // Both parameters are NVarChar(128). schema_id of an unknown schema is NULL, which
                // matches no object and yields an empty collection.
                var command = new SqlCommand(queryString, con)
                                  {
                                      Parameters =
                                          {
                                              {
                                                  "TABLE_SCHEMA", SqlDbType.NVarChar,128
                                              }
                                          }
                                  };

                command.Parameters["TABLE_SCHEMA"].Value = tableSchema;
                command.Parameters.Add("TABLE_NAME", SqlDbType.NVarChar, 128);

                command.Parameters["TABLE_NAME"].Value = tableName;

                SqlDataReader dr = command.ExecuteReader();

                // A parse failure on any row stops the loop, and the columns read so far are
                // returned; finally still closes the reader.
                try
                {
                    if (dr != null)
                        while (dr.Read())
                        {
                            // "IS_MS_SHIPPED" finds is_ms_shipped through the reader's
                            // case-insensitive fallback. Bit columns render as "True" or "False",
                            // while the key flags are 0 or 1 integers compared with "1". Each
                            // numeric column is replaced by 0 when it is DBNull, before int.Parse.
                            // A decimal(18,2) column therefore gives precision 18, scale 2, and 0
                            // for both length and datetime precision, while a max-length column's
                            // charmaxlen of -1 passes through unchanged.
                            var item = new Column()
                                           {
                                              Name = dr["COLUMN_NAME"].ToString(),
                                              OrdinalPosition = dr["ORDINAL_POSITION"].ToString(),
                                              IsMsShipped = Boolean.Parse(dr["IS_MS_SHIPPED"].ToString()),
                                              IsNullable = dr["IS_NULLABLE"].ToString() == "True",
                                              DataType = dr["DATA_TYPE"].ToString(),
                                              CharacterMaximunLength =
                                                  int.Parse((dr["CHARACTER_MAXIMUM_LENGTH"] != System.DBNull.Value ? dr["CHARACTER_MAXIMUM_LENGTH"] : 0).ToString()),
                                              NumericPrecision = int.Parse((dr["NUMERIC_PRECISION"] != System.DBNull.Value ? dr["NUMERIC_PRECISION"] : 0).ToString()),
                                              NumericScale = int.Parse((dr["NUMERIC_SCALE"] != System.DBNull.Value ? dr["NUMERIC_SCALE"] : 0).ToString()),
                                              DatetimePrecision = int.Parse((dr["DATETIME_PRECISION"] != System.DBNull.Value ? dr["DATETIME_PRECISION"] : 0).ToString()),
                                              IsPrimaryKeyColumn = dr["IS_PRIMARY_KEY"].ToString() == "1",
                                              IsForeignKeyColumn = dr["IS_FOREIGN_KEY"].ToString() == "1",
                                              TableName = tableName,
                                              TableSchema = tableSchema
                                           };
                            // Unlike the parameter reader, this call passes the real datetime
                            // precision. The combined text is stored before InitializeBaseEp runs.
                            item.DataTypeWithLenght = DbTypeManager.GetTypeWithLenght(item.DataType, item.CharacterMaximunLength, item.NumericPrecision, item.NumericScale, item.DatetimePrecision);
                            item.InitializeBaseEp();
                            columns.Add(item);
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
            return columns;
        }

        
    }
}
