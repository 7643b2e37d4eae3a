namespace Tordador.Dg.Ui.WpfTreeView
{
    using System.Windows;
    using System.Windows.Input;

    using Tordador.Dg.Bo2;

    /// <summary>
    /// Diese Klasse stellt ein Schema als TreeViewItem dar.
    /// </summary>
    internal class TviSchema : TviBase
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="TviSchema"/> Klasse.
        /// </summary>
        /// <param name="header">Eigenschaft um die Beschriftung des TreeViewItems festzulegen.</param>
        /// <param name="databaseObjectBase">Eigenschaft, welche ein Datenbankobjekt enthält.</param>
        /// <param name="iconName">Name des Icons.</param>
        public TviSchema(string header, DatabaseObjectBase databaseObjectBase, string iconName)
            : base(header, databaseObjectBase, iconName)
        {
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
            if (((TviBase)sender).IsSelected)
            {
                this.LoadThis();
            }

            this.RaiseSelectedEnded(sender, e);
        }

        /// <summary>
        /// Ein Schema hat keine Subelemente.
        /// </summary>
        public override void LoadItems()
        {
        }
    }
}
