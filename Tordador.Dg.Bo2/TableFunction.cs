/*
 * Table-valued function with routine type TableFunction, so RoutineBase addresses its property as
 * FUNCTION under its schema.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class TableFunction : RoutineBase {
        public TableFunction() {
            this.DefaulEpName = Description;
            this.Type = DatabaseObjectDescTypeEnum.TableValuedFunction;
        }
        public override RoutineTypeEnum RoutineType { get { return RoutineTypeEnum.TableFunction; } }
    }
}
