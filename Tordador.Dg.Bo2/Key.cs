/*
 * Table key whose extended property is addressed at schema, then table, then CONSTRAINT level.
 * TableSchema, TableName and Name are copied into BaseEp when InitializeBaseEp runs, so set them
 * first. KeyType holds the kind of key from KeyTypeEnum.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class Key : DatabaseObjectBase {
        public string TableSchema { get; set; }
        public string TableName { get; set; }
        public KeyTypeEnum KeyType { get; set; }
        public Key() {
            this.DefaulEpName = Description;
            this.Type = DatabaseObjectDescTypeEnum.Key;
        }
        public override void InitializeBaseEp() {
            this.BaseEp = new ExtendedProperty {
                Name = "default",
                level0_object_type = "SCHEMA",
                level0_object_name = this.TableSchema,
                level1_object_type = "TABLE",
                level1_object_name = this.TableName,
                level2_object_type = "CONSTRAINT",
                level2_object_name = this.Name
            };
        }
    }
}
