/*
 * Base for tables, views and routines, holding a schema name, child collections and a sample of
 * rows. InitializeBaseEp addresses the object as SCHEMA, then the level1 type taken from
 * TableType, then its Name.
 */
using System.Collections.ObjectModel;
using System.Data;
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public abstract class TableBase : DatabaseObjectBase, ISchemaName {
        public string SchemaName { get; set; }
        public ObservableCollection<IDatabaseObject> Columns { get; set; }
        public ObservableCollection<IDatabaseObject> Indexes { get; set; }
        public ObservableCollection<IDatabaseObject> Keys { get; set; }
        public ObservableCollection<IDatabaseObject> Triggers { get; set; }
        public DataTable DataTableSample { get; set; }

        protected TableBase() {
            this.DefaulEpName = Description;
        }
        public override void InitializeBaseEp() {
            this.BaseEp = new ExtendedProperty {
                Name = "default",
                level0_object_type = "SCHEMA",
                level0_object_name = this.SchemaName,
                level1_object_type = GetTableTypeAsString(),
                level1_object_name = this.Name,
                level2_object_type = "default",
                level2_object_name = "default"
            };
        }

        /// <summary>
        /// The converter's 'BASE TABLE' is rewritten to TABLE, VIEW stays as it is, and a kind with
        /// no text stays null. Example: Table dbo.Orders gives SCHEMA dbo, TABLE Orders.
        /// </summary>
        private string GetTableTypeAsString() {
            var tableTypeString = TableTypeConverter.ToUiString(this.TableType);
            if (tableTypeString == "BASE TABLE") {
                tableTypeString = "TABLE";
            }
            return tableTypeString;

        }
        public abstract TableTypeEnum TableType { get; }
    }
}
