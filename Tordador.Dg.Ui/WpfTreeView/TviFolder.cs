/*
 * Builds one folder node of the object tree, holding database objects of a single kind. The
 * constructor only stores the collection and the kind; child nodes are created when LoadItems
 * runs. LoadItems picks the collection from the parent's source object according to the kind, may
 * first add a nested folder for the matching system objects, and then maps each object to a node
 * class by its runtime class name. Every node created here, nested folders included, has its
 * OnSelectedEnded wired to this folder's RaiseSelectedEnded, just as server and table nodes wire
 * the folders they create.
 */
namespace Tordador.Dg.Ui.WpfTreeView
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;

    using Tordador.Dg.Bo2;
    using Tordador.Dg.Bo2.Enum;
    using Tordador.Dg.Cfg;

    /// <summary>
    /// Diese Klasse stellt einen Ordner im TreeView dar. Der Ordner enthält eine Liste von Datenbankobjekten
    /// eines bestimmten Typs, welche beim Aufklappen geladen werden.
    /// </summary>
    internal class TviFolder : TviBase
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="TviFolder"/> Klasse.
        /// </summary>
        /// <param name="header">Eigenschaft um die Beschriftung des TreeViewItems festzulegen.</param>
        /// <param name="databaseObjectsBase">Das übergeordnete Datenbankobjekt.</param>
        /// <param name="children">Liste der Datenbankobjekte im Ordner.</param>
        /// <param name="childrenType">Typ der Datenbankobjekte, welche sich im Ordner befinden.</param>
        /// <param name="iconName">Name des Icons.</param>
        public TviFolder(string header, IDatabaseObject databaseObjectsBase, ObservableCollection<IDatabaseObject> children, DatabaseObjectDescTypeEnum childrenType, string iconName)
            : base(header, databaseObjectsBase, iconName)
        {
            // This collection is only a starting value: LoadItems replaces it for most kinds, but
            // keeps it for kinds without their own case, such as Index or the system kinds given
            // to nested folders.
            this.Childs = children;
            this.ChildrenType = childrenType;
            this.AddDummyItem();
        }

        /// <summary>
        /// Gibt die Datenbankobjekte des Ordners zurück oder legt sie fest.
        /// </summary>
        public ObservableCollection<IDatabaseObject> Childs { get; set; }

        /// <summary>
        /// Führt eine Aktion aus, wenn ein event getriggert wird.
        /// </summary>
        /// <param name="sender">Das Objekt, welches das Ereignis ausgelöst hat.</param>
        /// <param name="e">Die Argumente der Ereignisse.</param>
        public override void OnPreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Führt eine Aktion aus, wenn ein event getriggert wird.
        /// </summary>
        /// <param name="sender">Das Objekt, welches das Ereignis ausgelöst hat.</param>
        /// <param name="e">Die Argumente der Ereignisse.</param>
        public override void OnSelected(object sender, RoutedEventArgs e)
        {
            // Unlike schema and table nodes, a folder calls no LoadThis when selected; it only
            // passes the notification on.
            this.RaiseSelectedEnded(sender, e);
        }

        /// <summary>
        /// Lädt die Datenbankobjekte des Ordners als Subelemente in das aktuelle Item.
        /// </summary>
        public override void LoadItems()
        {
            // The check covers only the collection set by the constructor or a caller; when it is
            // null the folder gets no nodes at all, not even the nested system folder.
            if (this.Childs == null)
            {
                return;
            }

            //// Ermitteln der Subelemente in Abhängigkeit des Typs.
            switch (this.ChildrenType)
            {
                // Where system objects exist, the nested system folder is added before the loop
                // below adds the regular objects, so it stays the first entry. It receives this
                // folder's own source object, so its LoadItems can cast that object the same way.
                case DatabaseObjectDescTypeEnum.Database:
                    if (SettingsManager.LoadViewSysObjects())
                    {
                        this.Items.Add(this.GetItemFolder(SYSTEM_DATABASES, this.SourceObject, ((Server)this.SourceObject).SystemDatabases, DatabaseObjectDescTypeEnum.SystemDatabase));
                    }

                    this.Childs = ((Server)this.SourceObject).Databases;
                    break;
                case DatabaseObjectDescTypeEnum.SystemDatabase:
                    // Without the setting, Childs keeps the collection passed to the constructor.
                    if (SettingsManager.LoadViewSysObjects())
                    {
                        this.Childs = ((Server)this.SourceObject).SystemDatabases;
                    }

                    break;
                case DatabaseObjectDescTypeEnum.Schema:
                    // The source object must be a Database for schema, role, table, view,
                    // procedure and function kinds, a TableBase for columns, keys and triggers,
                    // and a RoutineBase for parameters; any other type makes the cast throw an
                    // InvalidCastException.
                    this.Childs = ((Database)this.SourceObject).Schemas;
                    break;
                case DatabaseObjectDescTypeEnum.Role:
                    this.Childs = ((Database)this.SourceObject).Roles;
                    break;
                case DatabaseObjectDescTypeEnum.Table:
                    if (SettingsManager.LoadViewSysObjects())
                    {
                        this.Items.Add(this.GetItemFolder(SYSTEM_TABLES, this.SourceObject, ((Database)this.SourceObject).SystemTables, DatabaseObjectDescTypeEnum.SystemTable));
                    }

                    this.Childs = ((Database)this.SourceObject).Tables;
                    break;
                case DatabaseObjectDescTypeEnum.Column:
                    this.Childs = ((TableBase)this.SourceObject).Columns;
                    break;
                case DatabaseObjectDescTypeEnum.Key:
                    this.Childs = ((TableBase)this.SourceObject).Keys;
                    break;
                case DatabaseObjectDescTypeEnum.Trigger:
                    this.Childs = ((TableBase)this.SourceObject).Triggers;
                    break;
                case DatabaseObjectDescTypeEnum.View:
                    if (SettingsManager.LoadViewSysObjects())
                    {
                        this.Items.Add(this.GetItemFolder(SYSTEM_VIEWS, this.SourceObject, ((Database)this.SourceObject).SystemViews, DatabaseObjectDescTypeEnum.SystemView));
                    }

                    this.Childs = ((Database)this.SourceObject).Views;
                    break;
                case DatabaseObjectDescTypeEnum.Parameter:
                    this.Childs = ((RoutineBase)this.SourceObject).Parameters;
                    break;
                case DatabaseObjectDescTypeEnum.StoredProcedure:
                    if (SettingsManager.LoadViewSysObjects())
                    {
                        this.Items.Add(this.GetItemFolder(SYSTEM_STORED_PROCEDURES, this.SourceObject, ((Database)this.SourceObject).SystemProcedures, DatabaseObjectDescTypeEnum.SystemStoredProcedure));
                    }

                    this.Childs = ((Database)this.SourceObject).Procedures;
                    break;
                case DatabaseObjectDescTypeEnum.TableValuedFunction:
                    if (SettingsManager.LoadViewSysObjects())
                    {
                        this.Items.Add(this.GetItemFolder(SYSTEM_TABLE_FUNCTIONS, this.SourceObject, ((Database)this.SourceObject).SystemFunctions, DatabaseObjectDescTypeEnum.SystemTableValuedFunction));
                    }

                    this.Childs = ((Database)this.SourceObject).Functions;
                    break;
                // Childs is not reassigned here, so the regular scalar functions come from the
                // collection passed to the constructor, while the system ones go into the nested
                // folder.
                case DatabaseObjectDescTypeEnum.ScalarFunction:
                    if (SettingsManager.LoadViewSysObjects())
                    {
                        this.Items.Add(this.GetItemFolder(SYSTEM_SCALAR_FUNCTIONS, this.SourceObject, ((Database)this.SourceObject).SystemScalarFunctions, DatabaseObjectDescTypeEnum.SystemScalarFunction));
                    }

                    break;
            }

            //// Erzeugen der TreeViewItems für jedes Datenbankobjekt.
            foreach (DatabaseObjectBase child in this.Childs)
            {
                // Each object gets its own node, whose type, label and icon depend on the object's
                // class.
                TviBase item = null;

                // Dispatch uses the simple runtime class name, not the folder's kind, so every
                // class stored in a folder collection needs an exactly matching case here.
                // Database and SystemDatabase share TviDatabase, and the view and procedure pairs
                // share their node classes as well.
                switch (child.GetType().Name)
                {
                    case "SystemDatabase":
                        item = new TviDatabase(child.Name, child, "database.png");
                        break;
                    case "Database":
                        item = new TviDatabase(child.Name, child, "database.png");
                        break;
                    case "Table":
                        // Tables, views, procedures and functions are labelled with schema and
                        // name, while databases, indexes, schemas, roles, triggers and keys show
                        // the name alone.
                        item = new TviTable(GetTwoPartIdentifier(child), child, "table.png");
                        break;
                    case "View":
                        item = new TviView(GetTwoPartIdentifier(child), child, "table_link.png");
                        break;
                    case "SystemView":
                        item = new TviView(GetTwoPartIdentifier(child), child, "table_link.png");
                        break;
                    case "Index":
                        item = new TviIndex(child.Name, child, "sitemap.png");
                        break;
                    case "Schema":
                        item = new TviSchema(child.Name, child, "layers.png");
                        break;
                    case "Role":
                        item = new TviRole(child.Name, child, "group.png");
                        break;
                    case "Parameter":
                        // The label is the name followed by the type text in parentheses; for a
                        // parameter named @id whose DataTypeWithLenght is int, the header reads
                        // "@id (int)".
                        item = new TviParameter(string.Format("{0} ({1})", child.Name, ((Parameter)child).DataTypeWithLenght), child, "column.png");
                        break;
                    case "StoredProcedure":
                        item = new TviStoredProcedure(GetTwoPartIdentifier(child), child, "application.png");
                        break;
                    case "SystemStoredProcedure":
                        item = new TviStoredProcedure(GetTwoPartIdentifier(child), child, "application.png");
                        break;
                    // This case name differs from the TableValuedFunction kind used by the switch
                    // above; only the class name matters here.
                    case "TableFunction":
                        item = new TviTableFunction(GetTwoPartIdentifier(child), child, "application.png");
                        break;
                    case "ScalarFunction":
                        item = new TviScalarFunction(GetTwoPartIdentifier(child), child, "application.png");
                        break;
                    case "Trigger":
                        item = new TviTrigger(child.Name, child, "application.png");
                        break;
                    case "Column":
                        Column column = (Column)child;
                        string columnIcon = "column.png";

                        if (column.IsForeignKeyColumn)
                        {
                            columnIcon = "fkey.png";
                        }

                        // The primary-key test runs after the foreign-key test and overwrites its
                        // icon, so a column that is both a primary and a foreign key shows
                        // pkey.png.
                        if (column.IsPrimaryKeyColumn)
                        {
                            columnIcon = "pkey.png";
                        }

                        // For a column Id with type text int that is not nullable, the header
                        // becomes "Id (int, not null)"; a nullable one ends in "null" instead.
                        item = new TviColumn(string.Format("{0} ({1}, {2})", child.Name, column.DataTypeWithLenght, column.IsNullable ? "null" : "not null"), child, columnIcon);
                        break;
                    case "Key":
                        // Key types other than PK, UQ and F keep this plain column icon.
                        string keyIcon = "column.png";

                        switch (((Key)child).KeyType)
                        {
                            case KeyTypeEnum.PK:
                                keyIcon = "pkey.png";
                                break;
                            case KeyTypeEnum.UQ:
                                keyIcon = "ukey.png";
                                break;
                            case KeyTypeEnum.F:
                                keyIcon = "fkey.png";
                                break;
                        }

                        item = new TviKey(child.Name, child, keyIcon);
                        break;
                }

                // Wiring every child's OnSelectedEnded to this folder's RaiseSelectedEnded lets a
                // child's selection notification pass through this folder and further up the
                // chain.
                item.OnSelectedEnded += new RoutedEventHandler(this.RaiseSelectedEnded);
                this.Items.Add(item);
            }
        }

        /// <summary>
        /// Liefert den Namen eines Datenbankobjekts in der Form Schema.Name.
        /// </summary>
        /// <param name="child">Das Datenbankobjekt.</param>
        /// <returns>Der zweiteilige Name.</returns>
        private static string GetTwoPartIdentifier(DatabaseObjectBase child)
        {
            // The cast requires the object to derive from TableBase, since SchemaName is read from
            // there; for schema dbo and name Orders the result is "dbo.Orders".
            return string.Format("{0}.{1}", ((TableBase)child).SchemaName, child.Name);
        }

        /// <summary>
        /// Liefert ein Ordner für einen bestimten Typ.
        /// </summary>
        /// <param name="folderName">Name des Ordners.</param>
        /// <param name="dBobject">Das übergeordnete Datenbankobjekt.</param>
        /// <param name="objects">Liste der Datenbankobjekte.</param>
        /// <param name="childrenType">Typ der Datenbankobjekte, welche sich im Ordner befinden.</param>
        /// <returns>Ein Ordner welcher als TviFolder vorliegt.</returns>
        private TviFolder GetItemFolder(string folderName, IDatabaseObject dBobject, ObservableCollection<IDatabaseObject> objects, DatabaseObjectDescTypeEnum childrenType)
        {
            // The nested folder gets the folder icon and this folder's source object, so its own
            // LoadItems resolves system objects from the same server or database.
            TviFolder folder = new TviFolder(folderName, dBobject, objects, childrenType, "folder.png");

            // Without this wiring, selections inside the nested system folder would not reach this
            // folder's handler.
            folder.OnSelectedEnded += new RoutedEventHandler(this.RaiseSelectedEnded);

            return folder;
        }
    }
}
