/*
 * Lists databases on the server as Database objects ordered by name. The two public queries split
 * on database_id, above 4 versus below 5, so together they cover every id with no overlap, and
 * both keep only rows with state 0. GetDatabasesBySql runs any query that returns database_id and
 * name columns.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SqlClient;

namespace Tordador.Dg.Dal.Dao
{
    public static class DatabaseDao
    {
        public static ObservableCollection<Tordador.Dg.Bo2.IDatabaseObject> GetDatabases()
        {
            return GetDatabasesBySql(@"select database_id, name from sys.databases where database_id > 4 and state = 0 order by name");
        }

        public static ObservableCollection<Tordador.Dg.Bo2.IDatabaseObject> GetSystemDatabases()
        {
            return GetDatabasesBySql(@"select database_id, name from sys.databases where database_id < 5 and state = 0 order by name");
        }

        public static ObservableCollection<Tordador.Dg.Bo2.IDatabaseObject> GetDatabasesBySql(string strSQL)
        {
            ObservableCollection<Tordador.Dg.Bo2.IDatabaseObject> result = new ObservableCollection<Bo2.IDatabaseObject>();

            var cm = new ConnectionManager();
            using (SqlConnection conn = cm.GetConnection())
            {
                conn.Open();

                SqlCommand command = new SqlCommand(strSQL, conn);

                SqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // A NULL database_id becomes 0 instead of failing the parse.
                    int dbId = int.Parse((reader["database_id"] != DBNull.Value ? reader["database_id"] : 0).ToString());
                    string dbName = reader["name"].ToString();

                    Tordador.Dg.Bo2.Database row = new Bo2.Database();
                    row.Id = dbId;
                    row.Name = dbName;

                    row.InitializeBaseEp();
                    result.Add(row);
                }

                reader.Close();
            }

            return result;
        }
    }
}
