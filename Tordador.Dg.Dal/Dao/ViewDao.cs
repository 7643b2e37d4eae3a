/*
 * Thin wrappers over TableBaseDao.GetTables. User views come from GetTables and GetTablesData,
 * which make the same call, and system views come from GetSystemViews with the shipped flag set.
 */
using System.Collections.ObjectModel;
using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Dal.Dao
{
    public class ViewDao
    {
        #region methods

        public static ObservableCollection<IDatabaseObject> GetTables()
        {
            return TableBaseDao.GetTables(TableTypeEnum.View, false);
        }

        public static ObservableCollection<IDatabaseObject> GetSystemViews()
        {
            return TableBaseDao.GetTables(TableTypeEnum.SystemView, true);
        }
        
        public static ObservableCollection<IDatabaseObject> GetTablesData()
        {
            return TableBaseDao.GetTables(TableTypeEnum.View, false);
        }

        #endregion
    }
}
