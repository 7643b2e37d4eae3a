/*
 * Database object holding one collection per kind of child, split into user and system sets. Its
 * BaseEp sets every level to 'default', which Quotename leaves unquoted, so the generated
 * procedure calls pass DEFAULT for all levels and address the database itself.
 */
using System.Collections.ObjectModel;
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class Database : DatabaseObjectBase {
        /// <summary>
        /// These collections are plain fields with no initializer, so each one is null until a
        /// caller assigns it.
        /// </summary>
        public ObservableCollection<IDatabaseObject> Schemas;
        public ObservableCollection<IDatabaseObject> Roles;
        public ObservableCollection<IDatabaseObject> Tables;
        public ObservableCollection<IDatabaseObject> SystemTables;
        public ObservableCollection<IDatabaseObject> Views;
        public ObservableCollection<IDatabaseObject> SystemViews;
        public ObservableCollection<IDatabaseObject> Procedures;
        public ObservableCollection<IDatabaseObject> SystemProcedures;
        public ObservableCollection<IDatabaseObject> Functions;
        public ObservableCollection<IDatabaseObject> SystemFunctions;
        public ObservableCollection<IDatabaseObject> ScalarFunctions;
        public ObservableCollection<IDatabaseObject> SystemScalarFunctions;

        public Database() {
            this.DefaulEpName = Description;
            this.Type = DatabaseObjectDescTypeEnum.Database;
        }
        /// <summary>
        /// With every level blank, GetFullName returns just its two spaces, so GetDdl's header
        /// leaves out the ' for ' part.
        /// </summary>
        public override void InitializeBaseEp() {
            this.BaseEp = new ExtendedProperty {
                Name = "default",
                level0_object_type = "default",
                level0_object_name = "default",
                level1_object_type = "default",
                level1_object_name = "default",
                level2_object_type = "default",
                level2_object_name = "default"
            };
        }
    }
}
