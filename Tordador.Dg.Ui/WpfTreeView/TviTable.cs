namespace Tordador.Dg.Ui.WpfTreeView
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Input;

    using Tordador.Dg.Bo2;
    using Tordador.Dg.Bo2.Enum;

    /// <summary>
    /// Diese Klasse stellt ein TreeViewItem dar. Die Klasse bekommt am Konstruktor ein Datenbankobjekt mit, welches dann im 
    /// Durchlauf eines Events ausgewertet wird.
    /// Update: 04.03.2012
    /// </summary>
    internal class TviTable : TviBase
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="TviTable"/> Klasse.
        /// </summary>
        /// <param name="header">Eigenschaft um die Beschriftung des TreeViewItems festzulegen.</param>
        /// <param name="databaseObjectBase">Eigenschaft, welche ein Datenbankobjekt enthält.</param>
        /// <param name="iconName">Eigenschaft, welche den Eingenschaften den Namen des Icons übergibt.</param>
        public TviTable(string header, DatabaseObjectBase databaseObjectBase, string iconName)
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
        /// Führt eine Action aus, wenn ein event getriggert wird.
        /// </summary>
        /// <param name="sender">Das Objekt, welches das Ereignis ausgelöst hat.</param>
        /// <param name="e">Die Argumente des Ereignisse.</param>
        public override void OnSelected(object sender, RoutedEventArgs e)
        {
            if (((TviBase)sender).IsSelected)
            {
                this.LoadThis();
            }

            this.RaiseSelectedEnded(sender, e);
        }

        /// <summary>
        /// Lädt einen Ordner mit den Subelementen in das aktuelle Item.
        /// </summary>
        public override void LoadItems()
        {
            this.Items.Add(this.GetItemFolder(COLUMNS, ((TableBase)this.SourceObject).Columns, DatabaseObjectDescTypeEnum.Column));
            this.Items.Add(this.GetItemFolder(INDEXES, ((TableBase)this.SourceObject).Indexes, DatabaseObjectDescTypeEnum.Index));
            this.Items.Add(this.GetItemFolder(KEYS, ((TableBase)this.SourceObject).Keys, DatabaseObjectDescTypeEnum.Key));
            this.Items.Add(this.GetItemFolder(TRIGGERS, ((TableBase)this.SourceObject).Triggers, DatabaseObjectDescTypeEnum.Trigger));
        }

        /// <summary>
        /// Liefert ein Ordner für einen bestimten Typ.
        /// </summary>
        /// <param name="folderName">Name des Ordners.</param>
        /// <param name="objects">Liste der Datenbankobjekte.</param>
        /// <param name="childrenType">Typ der Datenbankobjekte, welche sich im Ordner befinden.</param>
        /// <returns>Ein Ordner welcher als TviFolder vorliegt.</returns>
        private TviFolder GetItemFolder(string folderName, ObservableCollection<IDatabaseObject> objects, DatabaseObjectDescTypeEnum childrenType)
        {
            TviFolder folder = new TviFolder(folderName, this.SourceObject, objects, childrenType, "folder.png");

            folder.OnSelectedEnded += new RoutedEventHandler(this.RaiseSelectedEnded);

            return folder;
        }
    }
}
