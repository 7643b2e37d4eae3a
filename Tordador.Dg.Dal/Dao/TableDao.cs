/*
 * Delegates every call to TableBaseDao without opening a connection. GetTables and GetTablesData
 * make the same call with false, and GetSystemTablesData passes true. The sample and row-count
 * methods pass schema, name and statement through unchanged and return TableBaseDao's result as
 * is, including a null row count.
 */
using System.Collections.ObjectModel;
using System.Data;
using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;


namespace Tordador.Dg.Dal.Dao
{
    public class TableDao         
    {
        public static ObservableCollection<IDatabaseObject> GetTables()
        {
            return TableBaseDao.GetTables(TableTypeEnum.Table, false);
        }

        public static ObservableCollection<IDatabaseObject> GetTablesData()
        {
            return TableBaseDao.GetTables(TableTypeEnum.Table,
                                                          false);
        }

        public static ObservableCollection<IDatabaseObject> GetSystemTablesData()
        {
            return TableBaseDao.GetTables(TableTypeEnum.Table,
                                                          true);
        }

        public static DataTable GetDataTableSample(string schema, string name, string statement)
        {
            return TableBaseDao.GetDataTableSample(schema, name, statement);
        }

        public static int? GetTotalRows(string schema, string name)
        {
            return TableBaseDao.GetTotalRows(schema, name);
        }
    }
}
