/*
 * Lists the indexes of one table or view as Index objects sorted by name. The owner kind picks
 * both the type filter passed to object_id and the level-1 type written into BaseEp. Each row's
 * type code picks IndexType, and indexes that back a primary key keep the level-2 type
 * InitializeBaseEp gave them.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Dal.Dao
{
    public static class IndexDao
    {
        public static ObservableCollection<IDatabaseObject> GetIndexes(string schemaName, string tableName, DatabaseObjectDescTypeEnum ownerType)
        {
            var indexes = new ObservableCollection<IDatabaseObject>();
            // index_id 0 is the heap entry of a table without a clustered index, so it never
            // appears. object_id with a type argument returns NULL when the name is not an object
            // of that type, such as a view name checked with "U", and the result is then an empty
            // collection.
            const string queryString = @"select
	                                            index_id,
	                                            name,
	                                            type,
	                                            is_unique,
                                                is_primary_key
                                            from
	                                            sys.indexes
                                            where
	                                            object_id = object_id(@ownerName, @ownerType)
                                                and index_id != 0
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
                                "ownerName", SqlDbType.NVarChar,128
                            }
                        }
                };

                command.Parameters["ownerName"].Value = string.Format("{0}.{1}", schemaName, tableName);

                command.Parameters.Add("ownerType", SqlDbType.NVarChar, 128);
                // Any owner type other than Table is sent as "V".
                command.Parameters["ownerType"].Value = ownerType == DatabaseObjectDescTypeEnum.Table ? "U" : "V";

                SqlDataReader dr = command.ExecuteReader();

                try
                {
                    if (dr != null)
                        while (dr.Read())
                        {
                            var index = new Index
                            {
                                Id = int.Parse(dr["index_id"].ToString()),
                                Name = dr["name"].ToString(),
                                TableSchema = schemaName,
                                TableName = tableName
                            };
                            // 1 maps to clustered and 2 to nonclustered. Because index_id 0 rows
                            // are filtered out, every other type code that reaches the default
                            // comes from a non-heap index.
                            switch (int.Parse(dr["type"].ToString()))
                            {
                                case 1:
                                    index.IndexType = IndexTypeEnum.Clustered;
                                    break;
                                case 2:
                                    index.IndexType = IndexTypeEnum.Nonclustered;
                                    break;
                                default:
                                    index.IndexType = IndexTypeEnum.Heap;
                                    break;
                            }
                            // is_unique is a non-null bit, so the unboxing cast holds; a DBNull
                            // here would throw and end reading through the empty catch.
                            index.IsUnique = (bool) dr["is_unique"];
                            index.InitializeBaseEp();
                            // These assignments follow InitializeBaseEp, so they take precedence
                            // over any value it set. An owner type other than Table or View leaves
                            // level1_object_type as initialized.
                            switch (ownerType)
                            {
                                case DatabaseObjectDescTypeEnum.Table:
                                    index.BaseEp.level1_object_type = "TABLE";
                                    break;
                                case DatabaseObjectDescTypeEnum.View:
                                    index.BaseEp.level1_object_type = "VIEW";
                                    break;
                            }
                            // Only indexes that do not back a primary key receive the "INDEX"
                            // level-2 type.
                            if (!(bool) dr["is_primary_key"])
                            {
                                index.BaseEp.level2_object_type = "INDEX";
                            }
                           
                            indexes.Add(index);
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
            return indexes;
        }
    }
}
