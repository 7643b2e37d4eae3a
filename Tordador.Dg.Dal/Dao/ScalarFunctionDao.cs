/*
 * Selects scalar functions through RoutineBaseDao.GetRoutines, with GetRoutines passing false and
 * GetSystemRoutines passing true; no query runs here.
 */
using System.Collections.ObjectModel;
using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Dal.Dao
{
    public class ScalarFunctionDao
    {
        public static ObservableCollection<IDatabaseObject> GetRoutines()
        {
            return RoutineBaseDao.GetRoutines(RoutineTypeEnum.SclarFunction, false);
        }

        public static ObservableCollection<IDatabaseObject> GetSystemRoutines()
        {
            return RoutineBaseDao.GetRoutines(RoutineTypeEnum.SclarFunction, true);
        }
    }
}
