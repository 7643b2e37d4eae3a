/*
 * Builds the HTML overview pages shown for database objects, returning each page as a string. Each
 * public Get method creates a fresh document with shared CSS through GetHtmlDocument, adds a
 * heading from AddTitle and an extended-property table, then adds the sections that suit the
 * object kind. Child collections go through AddObjectsOverview, which skips empty sections and
 * builds name/description rows. Display names come from GetName, which switches on the runtime
 * class name and uses a schema.name form for schema-scoped objects.
 */
namespace Tordador.Dg.Bll
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;

    using Tordador.Dg.Html;
    using Tordador.Dg.Html.Bo;
    using Tordador.Dg.Html.Enum;
    using Tordador.Dg.Bo2;
    using Table = Tordador.Dg.Html.Bo.Table;

    public static class HtmlService
    {
        /// <summary>
        /// The server page has a heading, the server's extended properties and one Name/Description
        /// row per database.
        /// </summary>
        public static string GetServerOverview(Server databaseObject)
        {
            IDoc htmlDoc = GetHtmlDocument();

            AddTitle(htmlDoc, databaseObject);
            AddExtendedProperties(htmlDoc, databaseObject);
            AddObjectsOverview(htmlDoc, "Databases", databaseObject.Databases);

            return htmlDoc.ToString();
        }

        /// <summary>
        /// Each of the six child sections appears only if its collection is non-null and non-empty,
        /// because AddObjectsOverview returns early otherwise; the sections always keep this order.
        /// </summary>
        public static string GetDatabaseOverview(Database databaseObject)
        {
            IDoc htmlDoc = GetHtmlDocument();

            AddTitle(htmlDoc, databaseObject);
            AddExtendedProperties(htmlDoc, databaseObject);
            AddObjectsOverview(htmlDoc, "Schemas", databaseObject.Schemas);
            AddObjectsOverview(htmlDoc, "Roles", databaseObject.Roles);
            AddObjectsOverview(htmlDoc, "Tables", databaseObject.Tables);
            AddObjectsOverview(htmlDoc, "Views", databaseObject.Views);
            AddObjectsOverview(htmlDoc, "Procedures", databaseObject.Procedures);
            AddObjectsOverview(htmlDoc, "Functions", databaseObject.Functions);

            return htmlDoc.ToString();
        }

        /// <summary>
        /// The Columns heading and header row are always emitted, even for a table with no columns,
        /// while the Indexes, Keys and Triggers sections appear only when they have items.
        /// </summary>
        public static string GetTableOverview(TableBase databaseObject)
        {
            IDoc htmlDoc = GetHtmlDocument();

            AddTitle(htmlDoc, databaseObject);
            AddExtendedProperties(htmlDoc, databaseObject);
            htmlDoc.Body.AddH5("Columns", AlignEnum.left);
            htmlDoc.Body.AddTable(GetTableByColumns(databaseObject.Columns));
            AddObjectsOverview(htmlDoc, "Indexes", databaseObject.Indexes);
            AddObjectsOverview(htmlDoc, "Keys", databaseObject.Keys);
            AddObjectsOverview(htmlDoc, "Triggers", databaseObject.Triggers);

            return htmlDoc.ToString();
        }

        /// <summary>
        /// The object must be a TableBase or the casts throw InvalidCastException. Unlike the table
        /// page there is no Keys section. The definition string is added as it is, so the caller
        /// decides whether it is plain text or highlighted HTML.
        /// </summary>
        public static string GetViewOverview(IDatabaseObject databaseObject, string definition)
        {
            IDoc htmlDoc = GetHtmlDocument();

            AddTitle(htmlDoc, databaseObject);
            AddExtendedProperties(htmlDoc, databaseObject);

            htmlDoc.Body.AddH5("Columns", AlignEnum.left);
            htmlDoc.Body.AddTable(GetTableByColumns(((TableBase)databaseObject).Columns));
            AddObjectsOverview(htmlDoc, "Indexes", ((TableBase)databaseObject).Indexes);
            AddObjectsOverview(htmlDoc, "Triggers", ((TableBase)databaseObject).Triggers);

            htmlDoc.Body.AddH5("Definition", AlignEnum.left);
            htmlDoc.Body.AddParagraph(definition, AlignEnum.left);

            return htmlDoc.ToString();
        }

        public static string GetSingleOverview(IDatabaseObject databaseObject)
        {
            IDoc htmlDoc = GetHtmlDocument();

            AddTitle(htmlDoc, databaseObject);
            AddExtendedProperties(htmlDoc, databaseObject);

            return htmlDoc.ToString();
        }

        /// <summary>
        /// Used for objects whose page is only the title, the extended properties and a definition
        /// block, with the definition added as given.
        /// </summary>
        public static string GetSingleOverviewWithDefinition(IDatabaseObject databaseObject, string definition)
        {
            IDoc htmlDoc = GetHtmlDocument();

            AddTitle(htmlDoc, databaseObject);
            AddExtendedProperties(htmlDoc, databaseObject);

            htmlDoc.Body.AddH5("Definition", AlignEnum.left);
            htmlDoc.Body.AddParagraph(definition, AlignEnum.left);

            return htmlDoc.ToString();
        }

        /// <summary>
        /// Produces a page holding only the given text as a heading, with no title or property
        /// sections.
        /// </summary>
        public static string GetInfo(string text)
        {
            IDoc htmlDoc = GetHtmlDocument();

            htmlDoc.Body.AddH4(text, AlignEnum.left);

            return htmlDoc.ToString();
        }

        /// <summary>
        /// Every page starts from this same head: the fixed title, the embedded stylesheet that
        /// gives all tables full width and silver borders, and a UTF-8 meta entry. The body starts
        /// empty.
        /// </summary>
        private static IDoc GetHtmlDocument()
        {
            IDoc htmlDoc = new Doc();
            htmlDoc.Head = new Head() { Title = "Table Overview", Style = @"
                        body    { background: white;}
                        table   { width: 100%; border: 1px solid silver; border-collapse: collapse; }
                        thead   { border: 1px solid silver; text-align: middle; background: #E8E8E8; padding: 9px; font-weight: bold; font-family:'Segoe UI Semibold','Segoe UI','Lucida Grande',Verdana,Arial,Helvetica,sans-serif; font-size: 11; }
                        tbody   { border: 1px solid silver; font-family:'Segoe UI Semibold','Segoe UI','Lucida Grande',Verdana,Arial,Helvetica,sans-serif; font-size: 11; }
                        td      { border: 1px solid silver; font-family: inherit; font-weight: inherit; font-size: 11;}", Meta = "http-equiv='Content-Type' content='text/html;charset=UTF-8'" };
            htmlDoc.Body = new Body();

            return htmlDoc;
        }

        /// <summary>
        /// Chooses a readable label for types whose enum name differs from plain words. Any other
        /// type uses its runtime class name. For example, a Table named Orders in schema dbo gives
        /// "Overview for the Table &lt;i&gt;dbo.Orders&lt;/i&gt;".
        /// </summary>
        private static void AddTitle(IDoc doc, IDatabaseObject databaseObject)
        {
            string type = string.Empty;

            switch (databaseObject.Type)
            {
                case Bo2.Enum.DatabaseObjectDescTypeEnum.SystemDatabase:
                    type = "System Database";
                    break;
                case Bo2.Enum.DatabaseObjectDescTypeEnum.SystemTable:
                    type = "System Table";
                    break;
                case Bo2.Enum.DatabaseObjectDescTypeEnum.SystemView:
                    type = "System View";
                    break;
                case Bo2.Enum.DatabaseObjectDescTypeEnum.StoredProcedure:
                    type = "Stored Procedure";
                    break;
                case Bo2.Enum.DatabaseObjectDescTypeEnum.SystemStoredProcedure:
                    type = "System Stored Procedure";
                    break;
                case Bo2.Enum.DatabaseObjectDescTypeEnum.TableValuedFunction:
                    type = "Table-valued Function";
                    break;
                case Bo2.Enum.DatabaseObjectDescTypeEnum.SystemTableValuedFunction:
                    type = "System Table-valued Function";
                    break;
                case Bo2.Enum.DatabaseObjectDescTypeEnum.ScalarFunction:
                    type = "Scalar Function";
                    break;
                case Bo2.Enum.DatabaseObjectDescTypeEnum.SystemScalarFunction:
                    type = "System Scalar Function";
                    break;
                case Bo2.Enum.DatabaseObjectDescTypeEnum.AggregateFunction:
                    type = "Aggregate Function";
                    break;

                default:
                    type = GetType(databaseObject);
                    break;
            }

            // The name is placed inside an italic tag in the heading markup, so the heading string
            // is treated as HTML.
            doc.Body.AddH4(string.Format("Overview for the {0} <i>{1}</i>", type, GetName(databaseObject)), AlignEnum.left);
        }

        private static void AddSingleOverview(IDoc doc, IDatabaseObject databaseObject)
        {
            AddTitle(doc, databaseObject);

            var objects = new ObservableCollection<IDatabaseObject>();
            objects.Add(databaseObject);

            AddObjectsOverview(doc, null, objects);
        }

        /// <summary>
        /// A null or empty collection adds nothing at all, not even the heading. A null or empty
        /// title adds the table without a heading.
        /// </summary>
        private static void AddObjectsOverview(IDoc doc, string title, ObservableCollection<IDatabaseObject> objects)
        {
            if ((objects == null) || (objects.Count == 0))
            {
                return;
            }

            if (!string.IsNullOrEmpty(title))
            {
                doc.Body.AddH5(title, AlignEnum.left);
            }

            doc.Body.AddTable(GetTableByDbOjects(objects));
        }

        /// <summary>
        /// Builds a two-column table that gives a quarter of the width to the name and three
        /// quarters to the description.
        /// </summary>
        private static ITable GetTableByDbOjects(ObservableCollection<IDatabaseObject> objects)
        {
            var table = new Table();
            table.Rows = new List<IRow>();

            IRow headerRow = new Row();
            headerRow.Cells = new List<ICell>();
            headerRow.Cells.Add(new Cell("Name", "width=\"25%\""));
            headerRow.Cells.Add(new Cell("Description", "width=\"75%\""));
            table.Header = headerRow;

            foreach (IDatabaseObject databaseObject in objects)
            {
                // The properties are loaded for each listed object before its description text is
                // read from ExtendedPropertyManager on the next lines.
                ExtendedPropertyManager.Load(databaseObject);

                string name = GetName(databaseObject);
                // Get the description
                string extProperties = ExtendedPropertyManager.GetAllExtendedProperties(databaseObject);

                // Create the row
                IRow row = new Row();
                row.Cells = new List<ICell>();
                row.Cells.Add(new Cell(name));
                row.Cells.Add(new Cell(extProperties));

                table.Rows.Add(row);
            }

            return table;
        }

        /// <summary>
        /// Builds the four-column column table. Every item must be a Column, because the foreach
        /// casts each element and throws InvalidCastException on any other type.
        /// </summary>
        private static ITable GetTableByColumns(ObservableCollection<IDatabaseObject> objects)
        {
            var table = new Table();
            table.Rows = new List<IRow>();

            IRow headerRow = new Row();
            headerRow.Cells = new List<ICell>();
            headerRow.Cells.Add(new Cell("Key", "width=\"6%\""));
            headerRow.Cells.Add(new Cell("Name", "width=\"10%\""));
            headerRow.Cells.Add(new Cell("Data Type", "width=\"24%\""));
            headerRow.Cells.Add(new Cell("Description", "width=\"60%\""));
            table.Header = headerRow;

            foreach (Column databaseObject in objects)
            {
                ExtendedPropertyManager.Load(databaseObject);

                string key = GetKeyText(databaseObject);

                // A column with no key flag gets a non-breaking space entity, so its cell is not
                // empty.
                if (string.IsNullOrEmpty(key))
                {
                    key = "&nbsp";
                }

                string name = GetName(databaseObject);
                string dataType = GetDataTypeText(databaseObject);
                string extProperties = ExtendedPropertyManager.GetAllExtendedProperties(databaseObject);

                // Create the row
                IRow row = new Row();
                row.Cells = new List<ICell>();
                row.Cells.Add(new Cell(key));
                row.Cells.Add(new Cell(name));
                row.Cells.Add(new Cell(dataType));
                row.Cells.Add(new Cell(extProperties));

                table.Rows.Add(row);
            }

            return table;
        }

        /// <summary>
        /// A primary and foreign key column gives "PK,FK", a foreign key only gives "FK", a
        /// primary key only gives "PK", and any other column an empty string.
        /// </summary>
        public static string GetKeyText(Column databaseObject)
        {
            string key = databaseObject.IsPrimaryKeyColumn ? "PK" : "";
            if (databaseObject.IsPrimaryKeyColumn && databaseObject.IsForeignKeyColumn)
            {
                key += ",FK";
            }
            else if (databaseObject.IsForeignKeyColumn)
            {
                key = "FK";
            }

            return key;
        }

        /// <summary>
        /// The declared type is joined with its nullability, for example "nvarchar(50), not null".
        /// </summary>
        public static string GetDataTypeText(Column databaseObject)
        {
            return string.Format("{0}, {1}", databaseObject.DataTypeWithLenght, databaseObject.IsNullable ? "null" : "not null");
        }

        /// <summary>
        /// The section is skipped when the list is null or empty. It lists only the properties
        /// already on the object and does not call ExtendedPropertyManager.Load for it.
        /// </summary>
        private static void AddExtendedProperties(IDoc doc, IDatabaseObject databaseObject)
        {
            if ((databaseObject.ExtendedProperties == null) || (databaseObject.ExtendedProperties.Count == 0))
            {
                return;
            }

            doc.Body.AddH5("Extended Properties", AlignEnum.left);
            doc.Body.AddTable(GetTableByExtendedProperties(databaseObject.ExtendedProperties));
        }

        /// <summary>
        /// Each property becomes one Name/Value row, in list order.
        /// </summary>
        private static ITable GetTableByExtendedProperties(List<ExtendedProperty> extendedProperties)
        {
            var table = new Table();
            table.Rows = new List<IRow>();

            IRow headerRow = new Row();
            headerRow.Cells = new List<ICell>();
            headerRow.Cells.Add(new Cell("Name", "width=\"25%\""));
            headerRow.Cells.Add(new Cell("Value", "width=\"75%\""));
            table.Header = headerRow;

            foreach (ExtendedProperty extendedProperty in extendedProperties)
            {
                string name = extendedProperty.Name;
                string value = extendedProperty.Value;

                // Create the row
                IRow row = new Row();
                row.Cells = new List<ICell>();
                row.Cells.Add(new Cell(name));
                row.Cells.Add(new Cell(value));

                table.Rows.Add(row);
            }

            return table;
        }

        /// <summary>
        /// Matches the runtime class name from GetType instead of the Type enum. Schema-scoped
        /// kinds such as tables, views, procedures and functions get "schema.name" through
        /// GetTwoPartIdentifier. Databases, indexes, columns, keys and similar kinds get the bare
        /// name. Any class name not listed returns an empty string.
        /// </summary>
        private static string GetName(IDatabaseObject databaseObject)
        {
            string name = string.Empty;

            switch (GetType(databaseObject))
            {
                case "SystemDatabase":
                    name = databaseObject.Name;
                    break;
                case "Database":
                    name = databaseObject.Name;
                    break;
                case "Table":
                    name = GetTwoPartIdentifier(databaseObject);
                    break;
                case "View":
                    name = GetTwoPartIdentifier(databaseObject);
                    break;
                case "SystemView":
                    name = GetTwoPartIdentifier(databaseObject);
                    break;
                case "Index":
                    name = databaseObject.Name;
                    break;
                case "Schema":
                    name = databaseObject.Name;
                    break;
                case "Role":
                    name = databaseObject.Name;
                    break;
                case "Parameter":
                    name = databaseObject.Name;
                    break;
                case "StoredProcedure":
                    name = GetTwoPartIdentifier(databaseObject);
                    break;
                case "SystemStoredProcedure":
                    name = GetTwoPartIdentifier(databaseObject);
                    break;
                case "TableFunction":
                    name = GetTwoPartIdentifier(databaseObject);
                    break;
                case "ScalarFunction":
                    name = GetTwoPartIdentifier(databaseObject);
                    break;
                case "Trigger":
                    name = databaseObject.Name;
                    break;
                case "Column":
                    name = databaseObject.Name;
                    break;
                case "Key":
                    name = databaseObject.Name;
                    break;

                default:
                    break;
            }

            return name;
        }

        private static string GetType(IDatabaseObject databaseObject)
        {
            // The result is the short class name without a namespace, for example "Table".
            return databaseObject.GetType().Name;
        }

        private static string GetTwoPartIdentifier(IDatabaseObject databaseObject)
        {
            // The object must be a TableBase so that SchemaName can be read, or the cast throws.
            // For example, schema dbo and name GetOrders give "dbo.GetOrders".
            return string.Format("{0}.{1}", ((TableBase)databaseObject).SchemaName, databaseObject.Name);
        }
    }
}
