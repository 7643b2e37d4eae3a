/*
 * Scalar function object with routine type SclarFunction, so RoutineBase addresses its property as
 * FUNCTION under its schema.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class ScalarFunction : RoutineBase {
        public ScalarFunction() {
            this.DefaulEpName = Description;
            this.Type = DatabaseObjectDescTypeEnum.ScalarFunction;
        }
        public override RoutineTypeEnum RoutineType { get { return RoutineTypeEnum.SclarFunction; } }
    }
}
