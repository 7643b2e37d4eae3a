namespace Tordador.Dg.Ui.WpfTreeView
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Input;

    using Tordador.Dg.Bll;
    using Tordador.Dg.Bo2;
    using Tordador.Dg.Bo2.Enum;
    using Tordador.Dg.Dal;

    /// <summary>
    /// Diese Klasse stellt den Server als Wurzelelement des TreeViews dar.
    /// </summary>
    public class TviServer : TviBase
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="TviServer"/> Klasse.
        /// </summary>
        /// <param name="header">Eigenschaft um die Beschriftung des TreeViewItems festzulegen.</param>
        /// <param name="databaseObjectBase">Eigenschaft, welche ein Datenbankobjekt enthält.</param>
        /// <param name="iconName">Name des Icons.</param>
        public TviServer(string header, DatabaseObjectBase databaseObjectBase, string iconName)
            : base(header, databaseObjectBase, iconName)
        {
            this.AddDummyItem();
        }

        /// <summary>
        /// Führt eine Aktion aus, wenn ein event getriggert wird.
        /// </summary>
        /// <param name="sender">Das Objekt, welches das Ereignis ausgelöst hat.</param>
        /// <param name="e">Die Argumente der Ereignisse.</param>
        public override void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Führt eine Aktion aus, wenn ein event getriggert wird.
        /// </summary>
        /// <param name="sender">Das Objekt, welches das Ereignis ausgelöst hat.</param>
        /// <param name="e">Die Argumente der Ereignisse.</param>
        public override void OnSelected(object sender, RoutedEventArgs e)
        {
            this.RaiseSelectedEnded(sender, e);
        }

        /// <summary>
        /// Lädt den Server und legt den Ordner der Datenbanken an.
        /// </summary>
        public override void LoadItems()
        {
            Server server = new Server();
            DatabaseObjectLoader.Load(server);

            this.Tag = ConnectionData.Instance.Data.Server;

            TviFolder folder = this.GetItemFolder(DATABASES, server, server.Databases, DatabaseObjectDescTypeEnum.Database);
            this.Items.Add(folder);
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
            TviFolder folder = new TviFolder(folderName, dBobject, objects, childrenType, "folder.png");

            folder.OnSelectedEnded += new RoutedEventHandler(this.RaiseSelectedEnded);

            return folder;
        }
    }
}
