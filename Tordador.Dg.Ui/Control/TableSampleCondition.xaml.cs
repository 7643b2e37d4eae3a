namespace Tordador.Dg.Ui.Control
{
    using System;
    using System.Data;
    using System.Windows;
    using System.Windows.Controls;

    using Tordador.Dg.Bll;
    using Tordador.Dg.Cfg;

    using Tordador.Dg.Bo2.Enum;

    /// <summary>
    /// <para>Dieses Control stellt den Reiter TableSample dar. Über dieses Control können 
    /// bestimte Daten einer Tabelle angezeigt werden. Folgende Möglichkeiten werden angeboten:
    /// - Anzahl der anzuzeigenden Datensätze
    /// - Anzahl der anzuzeigenden Datensätze in Prozent
    /// - Anzahl der anzuzeigenden Datensätze durch Sampling anzeigen
    /// - Anzahl der anzuzeigenden Datensätze in Prozent durch Sampling anzeigen
    /// Update: 02.03.2012///
    /// </para>
    /// </summary>
    public partial class TableSampleCondition : UserControl
    {
        /// <summary>
        /// Tabellenart (Tabelle oder View)
        /// </summary>
        private TableTypeEnum tableType;

        /// <summary>
        /// Ereignis wird gesendet, wenn die View aktualisiert wurde.
        /// </summary>
        public event EventHandler OnDataRefresh;

        /// <summary>
        /// Gibt die Beispieldaten zurück oder legt sie fest.
        /// </summary>
        public DataTable DataTableSample { get; set; }

        /// <summary>
        /// Gibt den aktuellen Status zurück oder legt ihn fest.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gibt die Tabellenart zurück oder legt sie fest. Dadurch wird die View entsprechend aktualisiert.
        /// </summary>
        public TableTypeEnum TableType
        {
            get
            {
                return this.tableType;
            }

            set
            {
                if (value == TableTypeEnum.View)
                {
                    if (this.cbxTablesampleOrTop.SelectedIndex > 1)
                    {
                        this.cbxTablesampleOrTop.SelectedIndex = 0;
                    }

                    ((ComboBoxItem)this.cbxTablesampleOrTop.Items[2]).IsEnabled = false;
                    ((ComboBoxItem)this.cbxTablesampleOrTop.Items[3]).IsEnabled = false;
                }
                else
                {
                    ((ComboBoxItem)this.cbxTablesampleOrTop.Items[2]).IsEnabled = true;
                    ((ComboBoxItem)this.cbxTablesampleOrTop.Items[3]).IsEnabled = true;
                }

                this.tableType = value;
            }
        }

        /// <summary>
        /// Gibt den Schemanamen zurück oder legt diesen fest.
        /// </summary>
        public string SchemaName { get; set; }

        /// <summary>
        /// Gibt den Tabellennamen zurück oder legt diesen fest.
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// Gibt die Gesamtzeilenanzahl der Tabelle/Views zurück oder legt diese fest.
        /// </summary>
        public int TotalRows { get; set; }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="TableSampleCondition"/> Klasse.
        /// </summary>
        public TableSampleCondition()
        {
            //// Initilisierung des Controls.
            InitializeComponent();

            //// Setzen der verschiedenen Eigenschaften.
            this.SetVisibility(this.cbxPercentOfRows.SelectedIndex);
        }

        /// <summary>
        /// Behandelt das Event SelectionChanged.
        /// </summary>
        /// <param name="sender">Das Objekt, welches das Ereignis ausgelöst hat.</param>
        /// <param name="e">SelectionChangedEventArgs, welche die Ereignisdaten enthalten.</param>
        private void cbxRowsOrPercent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cbxCountOfRows == null || this.cbxPercentOfRows == null)
            {
                return;
            }

            int index = ((ComboBox)sender).SelectedIndex;

            this.SetVisibility(index);

            e.Handled = true;
        }

        /// <summary>
        /// Setzt die Sichtbarkeit der ComboBox<see cref="ComboBox"/> in Abhängigkeit der Auswahl.
        /// </summary>
        /// <param name="selectedIndex">Index der ComboBox.</param>
        private void SetVisibility(int selectedIndex)
        {
            switch (selectedIndex)
            {
                //// Einschränkung von Zeilen nach Anzahl.
                case 0:
                    this.cbxCountOfRows.Visibility = Visibility.Visible;
                    this.cbxPercentOfRows.Visibility = Visibility.Collapsed;
                    break;
                //// Einschränkung von Zeilen in Prozent.
                case 1:
                    this.cbxCountOfRows.Visibility = Visibility.Collapsed;
                    this.cbxPercentOfRows.Visibility = Visibility.Visible;
                    break;
                default:
                    this.cbxCountOfRows.Visibility = Visibility.Visible;
                    this.cbxPercentOfRows.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Behandelt das Event SelectionChanged.
        /// </summary>
        /// <param name="sender">Das Objekt, welches das Ereignis ausgelöst hat.</param>
        /// <param name="e">SelectionChangedEventArgs, welche die Ereignisdaten enthalten.</param>
        private void cbxTablesampleOrTop_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cbxRowsOrPercent == null)
            {
                return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Liefert ein StatementBuilder Objekt mit dem SQL Statement in Abhängikeit der Auswahl.
        /// </summary>
        /// <returns>string mit dem StatementBuilder Objekt zurück.</returns>
        private string GetStatementWithConditions()
        {
            //// Standard select Statement ermitteln.
            string sqlStatement = string.Empty;
            int index = this.cbxTablesampleOrTop.SelectedIndex;

            int maxValue = (this.cbxCountOfRows.Visibility == Visibility.Visible) ? int.Parse(((ComboBoxItem)this.cbxCountOfRows.SelectedValue).Content.ToString()) : int.Parse(((ComboBoxItem)this.cbxPercentOfRows.SelectedValue).Content.ToString());

            switch (index)
            {
                //// SQL Statement für TOP ohne NewId zusammenbauen.     
                case 0:
                    sqlStatement = string.Format("select top ({0}) {1} * from {2}", maxValue, (this.cbxPercentOfRows.Visibility == Visibility.Visible) ? "percent" : string.Empty, "[{0}].[{1}]");
                    break;
                ////SQL Statement für TOP mit NewId zusammenbauen.
                case 1:
                    sqlStatement = string.Format("select top ({0}) {1} * from {2} order by newid()", maxValue, (this.cbxPercentOfRows.Visibility == Visibility.Visible) ? "percent" : string.Empty, "[{0}].[{1}]");
                    break;
                //// SQL Statement für TableSample ohne NewId erstellen.
                case 2:
                    sqlStatement = string.Format("select * from {2} tablesample ({0} {1})", maxValue, (this.cbxPercentOfRows.Visibility == Visibility.Visible) ? "percent" : "rows", "[{0}].[{1}]");
                    break;
                //// SQL Statement für TableSample mit NewId erzeugen.
                case 3:
                    sqlStatement = string.Format("select * from {2} tablesample ({0} {1}) order by newid()", maxValue, (this.cbxPercentOfRows.Visibility == Visibility.Visible) ? "percent" : "rows", "[{0}].[{1}]");
                    break;
            }

            //// Zurückgebene des Statements.
            return sqlStatement;
        }

        /// <summary>
        /// Aktualisiert das DataGrid
        /// </summary>
        public void Refresch()
        {
            //// Rückgabe, wenn die einzelnen ComboBox Objekte leer sind.
            if (this.cbxCountOfRows == null || this.cbxPercentOfRows == null || this.cbxCountOfRows.Text == string.Empty || this.cbxPercentOfRows.Text == string.Empty)
            {
                return;
            }

            //// Holt die Tabellensample oder Top xxx Daten.
            this.DataTableSample = DatabaseObjectLoader.GetDataTableSample(this.SchemaName, this.TableName, this.GetStatementWithConditions());

            //// Aktualisieren des DataGrids.
            this.dgTableSample.DataContext = this.DataTableSample;
            this.dgTableSample.Items.Refresh();

            //// Aktualisieren der Statusleiste.
            int? rowCount = DatabaseObjectLoader.GetTotalRows(this.SchemaName, this.TableName);

            switch (this.TableType)
            {
                case TableTypeEnum.Table:
                    this.Status = string.Format(" {0} rows from {1}", this.dgTableSample.Items.Count.ToString(), rowCount);
                    break;
                case TableTypeEnum.View:
                    this.Status = string.Format(" {0} rows{1}", this.dgTableSample.Items.Count.ToString(), (rowCount != 0) ? string.Format(" from {0}", rowCount) : string.Empty);
                    break;
                default:
                    this.Status = string.Format(" {0} rows", this.dgTableSample.Items.Count.ToString());
                    break;
            }
        }

        /// <summary>
        /// Behandelt das Event Click.
        /// </summary>
        /// <param name="sender">Das Objekt, welches das Ereignis ausgelöst hat.</param>
        /// <param name="e">RoutedEventArgs, welche die Ereignisdaten enthalten.</param>
        private void btnRefresch_Click(object sender, RoutedEventArgs e)
        {
            //// Ausführung des SQL Strings.
            try
            {
                //// Aktualisierung der View.
                this.Refresch();

                //// Senden des Ereignis an hierarchische obere Ebene.
                if (this.OnDataRefresh != null)
                {
                    this.OnDataRefresh(this, null);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, SettingsManager.AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Behandelt das Event SelectionChanged.
        /// </summary>
        /// <param name="sender">Das Objekt, welches das Ereignis ausgelöst hat.</param>
        /// <param name="e">SelectionChangedEventArgs, welche die Ereignisdaten enthalten.</param>
        private void cbxPercentOfRows_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Behandelt das Event SelectionChanged.
        /// </summary>
        /// <param name="sender">Das Objekt, welches das Ereignis ausgelöst hat.</param>
        /// <param name="e">SelectionChangedEventArgs, welche die Ereignisdaten enthalten.</param>
        private void cbxCountOfRows_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        private void dgTableSample_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }
    }
}
