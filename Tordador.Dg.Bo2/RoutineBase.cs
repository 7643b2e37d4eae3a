/*
 * Base for procedures and functions, adding parameters and a return type to TableBase. It replaces
 * TableBase's address because TableTypeConverter.ToUiString has no text for Routine. The level1
 * type comes from RoutineType instead, giving PROCEDURE or FUNCTION, alongside SchemaName and
 * Name.
 */
using System.Collections.ObjectModel;
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public abstract class RoutineBase : TableBase {
        public ObservableCollection<IDatabaseObject> Parameters { get; set; }
        public override TableTypeEnum TableType { get { return TableTypeEnum.Routine; } }
        public string DataType { get; set; }
        public abstract RoutineTypeEnum RoutineType { get; }
        
        public override void InitializeBaseEp() {
            this.BaseEp = new ExtendedProperty {
                Name = "default",
                level0_object_type = "SCHEMA",
                level0_object_name = this.SchemaName,
                level1_object_type = this.GetRoutineTypeAsString(),
                level1_object_name = this.Name,
                level2_object_type = "default",
                level2_object_name = "default"
            };
        }
        private string GetRoutineTypeAsString() {
            return this.RoutineType.ToUiString();
        }
    }
}
