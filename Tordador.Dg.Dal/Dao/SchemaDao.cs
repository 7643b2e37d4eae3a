/*
 * Lists the schemas of the current database whose id is 1 or between 5 and 16000, sorted by name,
 * as Schema objects with their base extended property initialised. An exception while reading
 * stops the loop, and the schemas read so far are returned.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SqlClient;

namespace Tordador.Dg.Dal.Dao
{
    public static class SchemaDao
    {
        public static ObservableCollection<Tordador.Dg.Bo2.IDatabaseObject> GetSchemas()
        {
            ObservableCollection<Tordador.Dg.Bo2.IDatabaseObject> result = new ObservableCollection<Bo2.IDatabaseObject>();

            string strSql = "select schema_id, name from sys.schemas where schema_id = 1 or schema_id between 5 and 16000 order by name";

            var cm = new ConnectionManager();
            using (SqlConnection conn = cm.GetConnection())
            {
                conn.Open();

                SqlCommand command = new SqlCommand(strSql, conn);

                SqlDataReader reader = command.ExecuteReader();

                try
                {
                    while (reader.Read())
                    {
                        string name = reader["name"].ToString();
                        int id = int.Parse(reader["schema_id"].ToString());

                        Tordador.Dg.Bo2.Schema schema = new Bo2.Schema();
                        schema.Id = id;
                        schema.Name = name;

                        schema.InitializeBaseEp();
                        result.Add(schema);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The reader is closed here even when a row throws.
                    reader.Close();
                }
            }

            return result;
        }
    }
}
