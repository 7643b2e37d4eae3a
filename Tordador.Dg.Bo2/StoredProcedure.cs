/*
 * Stored procedure object with routine type StoredProcedure, so RoutineBase addresses its property
 * as PROCEDURE under its schema.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class StoredProcedure : RoutineBase {
        public StoredProcedure() {
            this.DefaulEpName = Description;
            this.Type = DatabaseObjectDescTypeEnum.StoredProcedure;
        }

        public override RoutineTypeEnum RoutineType {
            get { return RoutineTypeEnum.StoredProcedure; }
        }
    }
}
