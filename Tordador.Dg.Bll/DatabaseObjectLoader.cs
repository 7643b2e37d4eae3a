/*
 * Fills an IDatabaseObject's extended properties and child collections on demand, at most once per
 * object. Load ignores null or already-loaded objects, asks ExtendedPropertyManager for the
 * descriptive properties, then dispatches on the object's Type to fill its children from the Dao
 * classes, and finally sets IsLoaded. Because of that flag, callers that walk many objects, such
 * as the script generator, can call Load on every one without querying the same object twice. Two
 * pass-through methods return a table's sample data and its row count.
 */
namespace Tordador.Dg.Bll
{
    using System.Data;

    using Tordador.Dg.Bo2;
    using Tordador.Dg.Bo2.Enum;
    using Tordador.Dg.Dal.Dao;

    /// <summary>
    /// Classe que faz o carregamento do objeto passado.
    /// </summary>
    public static class DatabaseObjectLoader
    {
        #region Public Methods

        /// <param name="dbObject">objeto onde sera carregado</param>
        public static void Load(IDatabaseObject dbObject)
        {
            if (dbObject == null)
            {
                return;
            }

            // An object that is already loaded is returned untouched, so its IsLoaded flag must be
            // cleared before its children can be read again.
            if (dbObject.IsLoaded)
            {
                return;
            }

            // Extended properties are read before the children. ExtendedPropertyManager.Load has
            // its own flag and also does nothing for objects without a BaseEp.
            ExtendedPropertyManager.Load(dbObject);
            LoadDatabaseObject(dbObject);
            // The flag is set only after every query has returned. If one throws, IsLoaded stays
            // false and the next call repeats the whole load, reassigning any collections already
            // filled.
            dbObject.IsLoaded = true;
        }

        /// <summary>
        /// Each branch casts dbObject to the class that matches its Type, so an object whose Type
        /// disagrees with its class fails with InvalidCastException. Collections are assigned
        /// rather than merged, replacing whatever the object held before.
        /// </summary>
        private static void LoadDatabaseObject(IDatabaseObject dbObject)
        {
            switch (dbObject.Type)
            {
                case DatabaseObjectDescTypeEnum.Server:
                    Server server = (Server)dbObject;
                    // User databases and system databases are fetched as two separate collections.
                    server.Databases = DatabaseDao.GetDatabases();
                    server.SystemDatabases = DatabaseDao.GetSystemDatabases();
                    break;
                case DatabaseObjectDescTypeEnum.Database:
                    Database database = (Database)dbObject;
                    // None of these calls receives this database or its name, so which database
                    // they read is decided inside the Dao classes.
                    database.Schemas = SchemaDao.GetSchemas();
                    database.Roles = PrincipaBaseDao.GetPrincipals(Bo2.Enum.PrincipalTypeEnum.R, false);
                    
                    database.Tables = TableDao.GetTablesData();
                    database.SystemTables = TableDao.GetSystemTablesData();

                    database.Views = ViewDao.GetTablesData();
                    database.SystemViews = ViewDao.GetSystemViews();

                    database.Procedures = StoredProcedureDao.GetRoutines();
                    database.SystemProcedures = StoredProcedureDao.GetSystemRoutines();

                    database.Functions = TableFunctionDao.GetRoutines();
                    database.SystemFunctions = TableFunctionDao.GetSystemRoutines();

                    database.ScalarFunctions = ScalarFunctionDao.GetRoutines();
                    database.SystemScalarFunctions = ScalarFunctionDao.GetSystemRoutines();
                    break;
                // Keys, foreign keys, indexes, aliases and the kinds listed further down have no
                // children here. Load still reads their extended properties and marks them as
                // loaded.
                case DatabaseObjectDescTypeEnum.Key:
                case DatabaseObjectDescTypeEnum.ForeignKey:
                    break;
                case DatabaseObjectDescTypeEnum.Table:
                    Table table = (Table)dbObject;
                    table.Columns = ColumnDao.GetColumns(table.SchemaName, table.Name);
                    // The object's own Type is forwarded to IndexDao, so the same call serves
                    // tables, system tables and views.
                    table.Indexes = IndexDao.GetIndexes(table.SchemaName, table.Name, dbObject.Type);
                    table.Triggers = TriggerDao.GetTriggers(table.SchemaName, table.Name);
                    table.Keys = KeyDao.GetKeys(table.SchemaName, table.Name);
                    break;
                // System tables load exactly the same four collections as user tables.
                case DatabaseObjectDescTypeEnum.SystemTable:
                    Table systemTable = (Table)dbObject;
                    systemTable.Columns = ColumnDao.GetColumns(systemTable.SchemaName, systemTable.Name);
                    systemTable.Indexes = IndexDao.GetIndexes(systemTable.SchemaName, systemTable.Name, dbObject.Type);
                    systemTable.Triggers = TriggerDao.GetTriggers(systemTable.SchemaName, systemTable.Name);
                    systemTable.Keys = KeyDao.GetKeys(systemTable.SchemaName, systemTable.Name);
                    break;
                case DatabaseObjectDescTypeEnum.Index:
                case DatabaseObjectDescTypeEnum.SpatialIndex:
                    break;
                case DatabaseObjectDescTypeEnum.View:
                    // Views get columns, indexes and triggers, but no keys.
                    View view = (View)dbObject;
                    view.Columns = ColumnDao.GetColumns(view.SchemaName, view.Name);
                    view.Indexes = IndexDao.GetIndexes(view.SchemaName, view.Name, dbObject.Type);
                    view.Triggers = TriggerDao.GetTriggers(view.SchemaName, view.Name);
                    break;
                // Procedures and table-valued functions load both their result columns and their
                // parameters.
                case DatabaseObjectDescTypeEnum.StoredProcedure:
                case DatabaseObjectDescTypeEnum.TableValuedFunction:
                    RoutineBase routine = (RoutineBase)dbObject;
                    routine.Columns = RoutineColumnDao.GetRoutineColumns(routine.SchemaName, routine.Name);
                    routine.Parameters = RoutineParameterDao.GetRoutineParameters(routine.SchemaName, routine.Name);
                    break;
                case DatabaseObjectDescTypeEnum.SystemStoredProcedure:
                    RoutineBase systemProcedure = (RoutineBase)dbObject;
                    systemProcedure.Columns = RoutineColumnDao.GetRoutineColumns(systemProcedure.SchemaName, systemProcedure.Name);
                    systemProcedure.Parameters = RoutineParameterDao.GetRoutineParameters(systemProcedure.SchemaName, systemProcedure.Name);
                    break;
                case DatabaseObjectDescTypeEnum.Alias:
                    break;
                case DatabaseObjectDescTypeEnum.PermissionClass: 
                case DatabaseObjectDescTypeEnum.Rule:                
                case DatabaseObjectDescTypeEnum.Statistic:              
                case DatabaseObjectDescTypeEnum.Constraint:           
                case DatabaseObjectDescTypeEnum.Default:
                case DatabaseObjectDescTypeEnum.Column:
                case DatabaseObjectDescTypeEnum.UserType:
                case DatabaseObjectDescTypeEnum.XmlSchema:
                    break;
                case DatabaseObjectDescTypeEnum.SystemTableValuedFunction:
                case DatabaseObjectDescTypeEnum.ScalarFunction:
                case DatabaseObjectDescTypeEnum.SystemScalarFunction:
                    // System table-valued functions and scalar functions load only their
                    // parameters, not result columns.
                    RoutineBase function = (RoutineBase)dbObject;
                    function.Parameters = RoutineParameterDao.GetRoutineParameters(function.SchemaName, function.Name);
                    break;
                default:
                    break;
            }
        }

        /// <param name="schemaName">nome do schema</param>
        /// <param name="name">nome da tabela</param>
        /// <param name="statement">comando a ser executado</param>
        /// <returns>Tabela do banco</returns>
        public static DataTable GetDataTableSample(string schemaName, string name, string statement)
        {
            // The statement is passed on unchanged. Schema, name and statement are not checked at
            // this layer.
            return TableDao.GetDataTableSample(schemaName, name, statement);
        }

        /// <param name="schemaName">nome do schema</param>
        /// <param name="name">nome da tabela</param>
        /// <returns>O total de linhas de uma tabela</returns>
        public static int? GetTotalRows(string schemaName, string name)
        {
            // The nullable count comes straight from TableDao, and a null is handed to the caller
            // as it is.
            return TableDao.GetTotalRows(schemaName, name);
        }

        #endregion
    }
}
