/*
 * Base for table-scoped objects whose extended property is addressed as schema, then table, then a
 * CONSTRAINT named by Name. TableSchema and TableName are copied into BaseEp when InitializeBaseEp
 * runs, so they must be set before that call.
 */
namespace Tordador.Dg.Bo2 {
    public class ConstraintBase : DatabaseObjectBase {
        public string TableSchema { get; set; }
        public string TableName { get; set; }

        public ConstraintBase() {
            this.DefaulEpName = Description;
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
