/*
 * Schema object whose property is addressed at SCHEMA level by its own Name, with both lower
 * levels 'default', which become DEFAULT in the generated calls. Name must be set before
 * InitializeBaseEp runs.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class Schema : DatabaseObjectBase {
        public Schema() {
            this.DefaulEpName = Description;
            this.Type = DatabaseObjectDescTypeEnum.Schema;
        }
        public override void InitializeBaseEp() {
            this.BaseEp = new ExtendedProperty {
                Name = "default",
                level0_object_type = "SCHEMA",
                level0_object_name = this.Name,
                level1_object_type = "default",
                level1_object_name = "default",
                level2_object_type = "default",
                level2_object_name = "default"
            };
        }
    }
}
