/*
 * Table trigger whose property is addressed as schema, then table, then TRIGGER level.
 * TableSchema, TableName and Name are copied into BaseEp when InitializeBaseEp runs, so set them
 * first.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class Trigger : DatabaseObjectBase {
        public string TableSchema { get; set; }
        public string TableName { get; set; }
        public Trigger() {
            this.DefaulEpName = Description;
            this.Type = DatabaseObjectDescTypeEnum.Trigger;
        }
        public override void InitializeBaseEp() {
            this.BaseEp = new ExtendedProperty {
                Name = "default",
                level0_object_type = "SCHEMA",
                level0_object_name = this.TableSchema,
                level1_object_type = "TABLE",
                level1_object_name = this.TableName,
                level2_object_type = "TRIGGER",
                level2_object_name = this.Name
            };
        }
    }
}
