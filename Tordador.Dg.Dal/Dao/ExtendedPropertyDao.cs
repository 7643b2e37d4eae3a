/*
 * Reads and writes SQL Server extended properties for the object path held in an ExtendedProperty.
 * Each statement is built as text: every field goes through Quotename and is placed by position
 * into fn_listextendedproperty or into the sp_add, sp_update or sp_drop procedure. Lookups clone
 * the passed object once per result row, so the level fields carry over to each result. Add,
 * update and delete share ExecuteSqlNonQuery, which stops sending statements for an object once
 * its IsBadSave flag is set.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Tordador.Dg.Bo2;

namespace Tordador.Dg.Dal.Dao
{
    public static class ExtendedPropertyDao
    {
        public static List<ExtendedProperty> GetExtendedProperties(ExtendedProperty ep)
        {
            // A null argument yields null, not an empty list; GetExtendedProperty checks for both
            // cases.
            if (ep == null)
            {
                return null;
            }

            var result = new List<ExtendedProperty>();
            // The seven arguments follow the function's order: the property name, then the type
            // and name for each of levels 0, 1 and 2.
            string stmt = string.Format(
                "select name,value from fn_listextendedproperty({0},{1},{2},{3},{4},{5},{6})",
                Quotename(ep.Name),
                Quotename(ep.level0_object_type),
                Quotename(ep.level0_object_name),
                Quotename(ep.level1_object_type),
                Quotename(ep.level1_object_name),
                Quotename(ep.level2_object_type),
                Quotename(ep.level2_object_name));

            var cm = new ConnectionManager();
            using (SqlConnection conn = cm.GetConnection())
            {
                conn.Open();
                var command = new SqlCommand(stmt, conn);
                SqlDataReader reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        // Cloning keeps the caller's level types and names on each result; only
                        // the name, value and OldName come from the row.
                        ExtendedProperty newEp = ep.Clone();
                        newEp.Name = reader[0].ToString();
                        newEp.Value = reader[1].ToString();
                        // OldName starts out equal to Name, so it holds the name as read from the
                        // server.
                        newEp.OldName = reader[0].ToString();
                        result.Add(newEp);
                    }
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    reader.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first match, or null when the argument is null or nothing matches.
        /// </summary>
        public static ExtendedProperty GetExtendedProperty(ExtendedProperty ep)
        {
            var extendedProperties = GetExtendedProperties(ep);

            if (extendedProperties == null || extendedProperties.Count == 0)
            {
                return null;
            }

            return extendedProperties[0];
        }

        public static bool HasExtendedProperty(ExtendedProperty ep)
        {
            // True only for exactly one match; zero matches or several matches both give false.
            if (GetExtendedProperties(ep).Count == 1)
            {
                return true;
            }

            return false;
        }

        public static void AddExtendedProperty(ExtendedProperty ep)
        {
            // Add and update send the same eight positional arguments: the name, the value, then
            // the three level type and name pairs.
            string stmt = string.Format(
                "exec sys.sp_addextendedproperty {0},{1},{2},{3},{4},{5},{6},{7}",
                Quotename(ep.Name),
                Quotename(ep.Value),
                Quotename(ep.level0_object_type),
                Quotename(ep.level0_object_name),
                Quotename(ep.level1_object_type),
                Quotename(ep.level1_object_name),
                Quotename(ep.level2_object_type),
                Quotename(ep.level2_object_name));
            ExecuteSqlNonQuery(stmt, ep);
        }

        public static void UpdateExtendedProperty(ExtendedProperty ep)
        {
            string stmt = string.Format(
                "exec sys.sp_updateextendedproperty {0},{1},{2},{3},{4},{5},{6},{7}",
                Quotename(ep.Name),
                Quotename(ep.Value),
                Quotename(ep.level0_object_type),
                Quotename(ep.level0_object_name),
                Quotename(ep.level1_object_type),
                Quotename(ep.level1_object_name),
                Quotename(ep.level2_object_type),
                Quotename(ep.level2_object_name));
            ExecuteSqlNonQuery(stmt, ep);
        }

        public static void DeleteExtendedProperty(ExtendedProperty ep)
        {
            // Nothing is sent unless exactly one matching property exists, so dropping an absent
            // property does nothing.
            if (!HasExtendedProperty(ep))
            {
                return;
            }

            // Drop takes no value, so it has seven arguments instead of eight.
            string stmt = string.Format(
                "exec sys.sp_dropextendedproperty {0},{1},{2},{3},{4},{5},{6}",
                Quotename(ep.Name),
                Quotename(ep.level0_object_type),
                Quotename(ep.level0_object_name),
                Quotename(ep.level1_object_type),
                Quotename(ep.level1_object_name),
                Quotename(ep.level2_object_type),
                Quotename(ep.level2_object_name));
            ExecuteSqlNonQuery(stmt, ep);
        }

        /// <summary>
        /// Opens a fresh connection for each statement and closes it when the using block ends.
        /// </summary>
        private static void ExecuteSqlNonQuery(string stmt, ExtendedProperty ep)
        {
            var cm = new ConnectionManager();
            using (SqlConnection conn = cm.GetConnection())
            {
                conn.Open();

                var command = new SqlCommand(stmt, conn);
                try
                {
                    // Once a failure has set IsBadSave on this object, later add, update or delete
                    // calls with the same object still open a connection but send nothing.
                    if (ep.IsBadSave == false)
                    {
                        command.ExecuteNonQuery();
                    }
                }
                catch (System.Exception)
                {
                    // The flag is set before the rethrow, so the caller gets the original
                    // exception and the object keeps a record of the failure.
                    ep.IsBadSave = true;
                    throw;
                }
            }
        }

        /// <summary>
        /// Wraps the value in single quotes and doubles any quote inside it, so O'Brien becomes
        /// 'O''Brien'. The exact text default is left unquoted, so T-SQL reads it as the DEFAULT
        /// keyword. A null value is formatted as two adjacent quotes.
        /// </summary>
        private static string Quotename(string value)
        {
            return value == "default" ? value : string.Format("'{0}'", value == null ? value : value.Replace("'", "''"));
        }
    }
}
