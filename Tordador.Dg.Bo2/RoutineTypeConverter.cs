/*
 * Extension methods that map a routine kind to text: the object type word used in property
 * addresses, and a quoted code list for SQL queries.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public static class RoutineTypeConverter {

        private const string PROCEDURE = "PROCEDURE";
        private const string FUNCTION = "FUNCTION";

        /// <summary>
        /// All three function kinds share FUNCTION; an unlisted value gives null.
        /// </summary>
        public static string ToUiString(this RoutineTypeEnum routineType) {
            Log("Call", "ToUiString", routineType.ToString());
            switch (routineType) {
                case RoutineTypeEnum.StoredProcedure:
                    return PROCEDURE;
                case RoutineTypeEnum.TableFunction:
                case RoutineTypeEnum.InlineFunction:
                case RoutineTypeEnum.SclarFunction:
                    return FUNCTION;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The result is already quoted and comma-separated, ready to sit inside an IN (...) list.
        /// Table and inline functions share one list, and an unlisted value gives null.
        /// </summary>
        public static string ToSqlString(this RoutineTypeEnum routineType) {
            switch (routineType) {
                case RoutineTypeEnum.StoredProcedure:
                    return "'P','PC','X'";
                case RoutineTypeEnum.TableFunction:
                case RoutineTypeEnum.InlineFunction:
                    return "'TF','FT','IF'";
                case RoutineTypeEnum.SclarFunction:
                    return "'FN','FS'";
                default:
                    return null;
            }
        }

        private static void Log(string message, string method, string args) {
        }
    }
}
