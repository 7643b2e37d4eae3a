/*
 * The part of DdlGenerator that walks the connection's current database: GeneratorFlow writes the
 * database's own extended properties, then those of each kind the settings select, keeping only
 * objects whose schema passes the filter. A table's or view's children (columns, indexes, keys and
 * triggers) follow it.
 */
namespace Tordador.Dg.Bll
{
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;

    using Tordador.Dg.Bo2;
    using Tordador.Dg.Cfg;
    using Tordador.Dg.Dal;

    public partial class DdlGenerator
    {
        private static void GeneratorFlow(StreamWriter writer, IDocSettings doc)
        {
            var db = new Database { Name = ConnectionData.Instance.Data.Database };
            db.InitializeBaseEp();
            ForeachCollectionAndWrite(true, new ObservableCollection<IDatabaseObject> { db }, writer);

            ForeachCollectionAndWrite(doc.GenerateSchema, InSchemas(db.Schemas, doc), writer);
            ForeachCollectionAndWrite(doc.GenerateRole, db.Roles, writer);
            WriteTablesWithChildren(doc.GenerateTable, InSchemas(db.Tables, doc), writer);
            WriteTablesWithChildren(doc.GenerateView, InSchemas(db.Views, doc), writer);
            ForeachCollectionAndWrite(doc.GenerateStoredProcedure, InSchemas(db.Procedures, doc), writer);
            ForeachCollectionAndWrite(doc.GenerateFunction, InSchemas(db.Functions, doc), writer);
            ForeachCollectionAndWrite(doc.GenerateFunction, InSchemas(db.ScalarFunctions, doc), writer);
        }

        private static void WriteTablesWithChildren(bool isEnable, ObservableCollection<IDatabaseObject> tables, StreamWriter writer)
        {
            if (!isEnable)
            {
                return;
            }

            foreach (TableBase table in tables)
            {
                ForeachCollectionAndWrite(true, new ObservableCollection<IDatabaseObject> { table }, writer);
                ForeachCollectionAndWrite(true, table.Columns, writer);
                ForeachCollectionAndWrite(true, table.Indexes, writer);
                // Views have no Keys collection.
                ForeachCollectionAndWrite(table.Keys != null, table.Keys, writer);
                ForeachCollectionAndWrite(true, table.Triggers, writer);
            }
        }

        /// <summary>
        /// Keeps the objects whose schema passes the filter; a schema is matched by its own name.
        /// </summary>
        private static ObservableCollection<IDatabaseObject> InSchemas(ObservableCollection<IDatabaseObject> objects, IDocSettings doc)
        {
            return new ObservableCollection<IDatabaseObject>(objects.Where(o =>
                GenerateForThisSchema(doc.FilterSchemas, o is ISchemaName ? ((ISchemaName)o).SchemaName : o.Name)));
        }
    }
}
