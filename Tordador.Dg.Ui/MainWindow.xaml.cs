/*
 * Drives the main window of a WPF tool that shows a database connection as a tree, edits the
 * extended properties of the selected object in a grid, shows an HTML overview and a table sample,
 * and starts DDL-script and Word-document generation. A successful login adds a server node whose
 * selection event feeds OnItemSelectedEnded, which resets the panes and fills only the selected
 * tab. Pending edits are tracked by the IsSaved flag of the selected node's source object: grid
 * edits clear it, and SaveEp writes the object and sets it. SaveEp is called before tab changes,
 * tree clicks, generation, grid actions and closing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Tordador.Dg.Bll;
using Tordador.Dg.Bo2;
using Tordador.Dg.Cfg;
using Tordador.Dg.Dal;
using Tordador.Dg.MsWord;
using Tordador.Dg.Ui.LoginDialog;
using Tordador.Dg.Ui.WpfTreeView;
using System.Reflection;
using System.Windows.Controls;
using System.Diagnostics;
using System.Text;
using System.ComponentModel;
using System.Windows.Shapes;
using SettingsManager = Tordador.Dg.Cfg.SettingsManager;
using Key = System.Windows.Input.Key;

namespace Tordador.Dg.Ui
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Base for names given to new grid rows; SetNextAllowedPropertyName appends a counter starting
    /// at 1, giving NewProperty1, NewProperty2 and so on.
    /// </summary>
    private const string NEW_PROPERTY_DEFAULT_NAME = "NewProperty";

    public MainWindow()
    {
      Title = SettingsManager.AssemblyProduct;

      InitializeComponent();

      SettingsManager.LoadSettings(this);

      // Starts in the disconnected state, with only Connect enabled and the tab control disabled;
      // this state stays if the login below is cancelled or fails.
      MnuConnectEnable(true);

      //Application geschlossen ohne eine Connection wird versucht die letze Connection zu öfnnen. Wenn es klappt wird tree geladen sonst bleibt tree leer
      mnuConnect_Click(this, null);
      // mnuViewSysObjects_Click only stores a changed value and asks for a restart; the tree is
      // not reloaded.
      mnuViewSysObjects.IsChecked = SettingsManager.LoadViewSysObjects();

      // Eventhandler für Status
      tableSampleCondition1.OnDataRefresh += new EventHandler(tableSampleCondition1_OnDataRefresh);
    }

    /// <summary>
    /// Event auf Status (Anzahl selektierter Rows)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void tableSampleCondition1_OnDataRefresh(object sender, EventArgs e)
    {
      // The status text is read from the sample control after each of its data refreshes.
      txtRows.Text = tableSampleCondition1.Status;
    }

    #region Helper
    /// <summary>
    /// Je Registerkarte Werte füllen
    /// </summary>
    /// <param name="dbObject"></param>
    private void ShowTabs(IDatabaseObject dbObject)
    {
      // A null object leaves the panes as they are.
      if (dbObject == null)
      {
        return;
      }

      // Only the selected tab is filled. A tab switch reruns this path through
      // tabControl1_SelectionChanged and OnItemSelectedEnded, so hidden tabs do no work for an
      // object.
      if (tabEditor.IsSelected)
      {
        ShowExtendedProperties(dbObject.ExtendedProperties);
      }
      if (tabOverview.IsSelected)
      {
        try
        {
          // The service stores the generated HTML in the object's OverviewAsHtml, which is then
          // loaded into the browser; a failure is only reported in a message box.
          OverviewService.GenerateOverviewForObject(dbObject);
          webBrowserOverview.NavigateToString(dbObject.OverviewAsHtml);
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, SettingsManager.AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Error);
        }
      }

      if (tabTablesample.IsSelected)
      {
        try
        {
          // Nur "echte" Table und View anzeigen
          if (dbObject.GetType().Name == "Table" || dbObject.GetType().Name == "View")
          {
            tableSampleCondition1.TableType = ((TableBase)dbObject).TableType;
            tableSampleCondition1.TableName = ((TableBase)dbObject).Name;
            tableSampleCondition1.SchemaName = ((TableBase)dbObject).SchemaName;
            // Type, name and schema are set first so that Refresch works on the current object.
            tableSampleCondition1.Refresch();
            txtRows.Text = tableSampleCondition1.Status;
            sep2.Visibility = Visibility.Visible;
            tableSampleCondition1_OnDataRefresh(this, null);
          }
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, SettingsManager.AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Error);
        }
      }
    }

    /// <summary>
    /// SB befüllen
    /// </summary>
    /// <param name="item"></param>
    private void ShowInfoField(TviBase item)
    {
      // Information in die Statuszeile
      ConnectionData conn = ConnectionData.Instance;

      // Shows server and database separated by one backslash, e.g. server SQL01 and database Sales
      // give "Connected SQL01\Sales".
      txtConnected.Text = String.Format("Connected {0}\\{1}", conn.Data.Server, conn.Data.Database);

      // A null item, as passed right after connecting, updates only the connection text.
      if (item != null)
      {
        sep1.Visibility = Visibility.Visible;

        // Uses the source object's type and the node's Tag, so the item must have both set.
        txtSelectedObject.Text = String.Format("Selected {0} {1}", item.SourceObject.Type.ToString(), item.Tag.ToString());
      }
    }

    /// <summary>
    /// Resets the selection and row texts and hides their separators; the connection text is kept.
    /// </summary>
    private void ClearTextBox()
    {
      txtSelectedObject.Text = string.Empty;
      sep1.Visibility        = Visibility.Collapsed;


      txtRows.Text           = string.Empty;
      sep2.Visibility        = Visibility.Collapsed;
    }

    /// <summary>
    /// Füllt dataGrid je nach gewähltem Objekt
    /// </summary>
    /// <param name="extendedProperties"></param>
    private void ShowExtendedProperties(List<ExtendedProperty> extendedProperties)
    {
      // A null list leaves the grid untouched, while an empty list unbinds it through
      // ClearDataGrid, which only acts while the editor tab is selected.
      if (extendedProperties == null)
      {
        return;
      }

      if (extendedProperties.Count > 0)
      {
        // Columns come from the grid's own definitions, not from the ExtendedProperty members.
        dataGrid1.AutoGenerateColumns = false;
        dataGrid1.ItemsSource = extendedProperties;

        // count is the index of the last column: with five columns it is 4, so column 2 takes the
        // remaining width and columns 3 and 4 are fixed at 22; at least three columns are
        // required.
        int count = dataGrid1.Columns.Count - 1;
        dataGrid1.Columns[count - 2].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
        dataGrid1.Columns[count - 1].Width = 22;
        dataGrid1.Columns[count].Width = 22;
      }
      else
      {
        ClearDataGrid(false);
      }
    }

    /// <summary>
    /// Clear DataGrid (wenn nicht gebunden dann versteckt)
    /// </summary>
    /// <param name="forcibly"></param>
    private void ClearDataGrid(bool forcibly)
    {
      // Pending edits are saved before the ItemsSource is dropped so they are not lost with the
      // binding; forcibly clears even while another tab is shown.
      if (tabEditor.IsSelected | forcibly)
      {
        SaveEp();
        dataGrid1.ItemsSource = null;
      }
    }

    /// <summary>
    /// Clear overview browser control
    /// </summary>
    /// <param name="forcibly"></param>
    private void ClearOverviewBrowser(bool forcibly)
    {
      if (tabOverview.IsSelected | forcibly)
      {
        // The info page serves as a placeholder until an overview is generated for a new
        // selection.
        string html = HtmlService.GetInfo("Info: Overview for this item cannot be created!");
        webBrowserOverview.NavigateToString(html);
      }
    }

    private static BitmapFrame GetIcon(string iconName)
    {
      // The resource name is namespace, folder and file, e.g. script.png resolves to
      // Tordador.Dg.Ui.Images.script.png in this assembly.
      return BitmapFrame.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(String.Format("{0}.Images.{1}", "Tordador.Dg.Ui", iconName)));
    }

    private static string GetTitle(string caption, string databaseName)
    {
      // E.g. caption "Generate DDL-Script for Database" and database Sales give "Generate
      // DDL-Script for Database Sales".
      return string.Format("{0} {1}", caption, databaseName);
    }
#endregion

    #region Buttons
    /// <summary>
    /// Beim Close window settings speichern
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Window_Closing(object sender, CancelEventArgs e)
    {
      // Edits are written before the window settings are stored; a save error is shown by SaveEp
      // but does not cancel closing.
      SaveEp();
      SettingsManager.SaveSettings(this);
    }

    #region wie es gespeichert wird ???
    /// <summary>
    /// Extended Property speichern
    /// </summary>
    private bool SaveEp()
    {
      // The cast expects every tree item to be a TviBase; with no selection or no source object
      // nothing is saved and false is returned.
      TviBase tviBase = (TviBase)treeView1.SelectedItem;

      if (tviBase == null || tviBase.SourceObject == null)
      {
        return false;
      }

      // Only an unsaved source object of the selected node is written, so repeated calls do
      // nothing once IsSaved is true.
      if (tviBase.IsSelected && !tviBase.SourceObject.IsSaved)
      {
        // The first CommitEdit ends the open cell edit, including a row typed into the new-item
        // placeholder; the second commits the row into the bound list before saving.
        dataGrid1.CommitEdit(); // wegen _newItemPlaceholder
        dataGrid1.CommitEdit(); // wegen Row-Commit
        try
        {
          ExtendedPropertyManager.Save(tviBase.SourceObject);
          tviBase.SourceObject.IsSaved = true;
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, "Save Extended Properties", MessageBoxButton.OK, MessageBoxImage.Error);
          // Keeping IsSaved false on failure makes the next SaveEp call try again.
          tviBase.SourceObject.IsSaved = false;
        }
      }

      // Returns the flag rather than the outcome of this call, so an object saved earlier also
      // yields true.
      return tviBase.SourceObject.IsSaved;
    }

    /// <summary>
    /// Event Tabwechsel
    /// </summary>
    private void tabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Saves before the tab content is rebuilt; the selected node then goes through the same path
      // as a tree selection so the newly shown tab is filled.
      SaveEp();

      if (treeView1.SelectedItem == null)
      {
        return;
      }

      OnItemSelectedEnded(treeView1.SelectedItem, null);
    }

    /// <summary>
    /// Event sys-Filter
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void mnuViewSysObjects_Click(object sender, RoutedEventArgs e)
    {
      SettingsManager.SaveViewSysObjects(((MenuItem)sender).IsChecked);
      MessageBox.Show(String.Format("{0} must be restarted for environment changes to take effect.", SettingsManager.AssemblyProduct), SettingsManager.AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Warning);
    }

    /// <summary>
    /// Button Connect, lädt tree und aktiviert schalter
    /// </summary>
    private void mnuConnect_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // The tree is loaded only when the dialog returns true; TreViewLoad and ShowInfoField then
        // read the connection from ConnectionData.Instance.
        Login login = new Login();

        if (login.ShowDialog() == true)
        {
          TreViewLoad();
          // Switches menus and tabs to the connected state.
          MnuConnectEnable(false);
          ShowInfoField(null);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, SettingsManager.AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    /// <summary>
    /// Button Disconnect, löscht tree und aktiviert schalter
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void mnuDisconnect_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // The server to remove is found by walking up from the selected node, so without a
        // selection the tree is kept.
        if (treeView1.SelectedItem != null)
        {
          RemoveServer((TviBase)treeView1.SelectedItem);

          txtConnected.Text = "Disconnected";
          ClearTextBox();
        }
        // Connect is enabled again only when no server node remains in the tree.
        MnuConnectEnable(!treeView1.HasItems);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, SettingsManager.AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    /// <summary>
    /// Apply change the connections
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void mnuChangeConnection_Click(object sender, RoutedEventArgs e)
    {
      // Disconnects first, so a cancelled login leaves the removed server gone.
      mnuDisconnect_Click(sender, e);
      mnuConnect_Click(sender, e);
    }

    /// <summary>
    /// Input Boolean für um Button zu aktivieren oder deaktivieren
    /// </summary>
    /// <param name="isEnabled"></param>
    private void MnuConnectEnable(bool isEnabled)
    {
      // true means disconnected, leaving only Connect usable; false enables Disconnect, both
      // generators, Refresh and the tabs.
      mnuConnect.IsEnabled = isEnabled;
      mnuDisconnect.IsEnabled = !isEnabled;
      mnuDdl.IsEnabled = !isEnabled;
      mnuWord.IsEnabled = !isEnabled;
      mnuRefresh.IsEnabled = !isEnabled;

      tabControl1.IsEnabled = !isEnabled;
    }

    /// <summary>
    /// Treeview neu laden
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void mnuRefresh_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Only the selected node is refreshed; what it reloads is up to its own Refresh.
        if (treeView1.SelectedItem != null)
        {
          ((TviBase)treeView1.SelectedItem).Refresh();
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, SettingsManager.AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    /// <summary>
    /// DDL-Skript Erzeugung
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void mnuDdl_Click(object sender, RoutedEventArgs e)
    {
      // Pending grid edits are written before the dialog opens, as in mnuWord_Click.
      SaveEp();

      string product = SettingsManager.AssemblyProduct;
      string databaseName = ConnectionData.Instance.Data.Database;

      string title = GetTitle("Generate DDL-Script for Database", databaseName);

      // The same settings instance goes to the dialog, the generator and SaveEpDdlSettings, so it
      // is only persisted after generation succeeds.
      IDocSettings settings = SettingsManager.LoadEpDdlSettings();

      var dialog = new SettingsForGeneratorDialog()
      {
        ProductName = product,
        Title = title,
        FileFilter = "SQL Skript (.sql)|*.sql",
        TwoPartOfFileName = "EpDdlScript",
        FileDefaultExt = ".sql",
        DocSettings = settings,
        DatabaseName = databaseName,
        Icon = GetIcon("script.png"),
        Schemas = GetSchemas()
      };

      // A dialog closed without confirming ends here without generating.
      if (dialog.ShowDialog() != true)
      {
        return;
      }

      // The previous override cursor is restored in finally, whether generation succeeds or fails.
      Cursor old = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Wait;

      try
      {
        DdlGenerator ddlGenerator = new DdlGenerator();

        ddlGenerator.GenerateDdl(settings);

        MessageBox.Show(String.Format("Generating a DDL-Script for Database {0} completed!", databaseName), title, MessageBoxButton.OK, MessageBoxImage.Asterisk);

        SettingsManager.SaveEpDdlSettings(settings);
               
        if (settings.OpenFile)
        {
          // Path.Combine joins folder and file name, and Process.Start opens the file with the
          // program the shell associates with it.
          Process.Start(System.IO.Path.Combine(settings.Path, settings.FileName)); // global file-assoziation
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }
      finally
      {
        Mouse.OverrideCursor = old;
      }
    }

    private void mnuAbout_Click(object sender, RoutedEventArgs e)
    {
      AboutSSEPE window = new AboutSSEPE();
      window.Show();
    }

    private void mnuExit_Click(object sender, RoutedEventArgs e)
    {
      // The wait cursor shows while Close runs Window_Closing, which saves edits and settings.
      this.Cursor = Cursors.Wait;
      this.Close();
    }

    /// <summary>
    /// MS Word Erzeugung
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void mnuWord_Click(object sender, RoutedEventArgs e)
    {
      SaveEp();

      string product = SettingsManager.AssemblyProduct;
      string databaseName = ConnectionData.Instance.Data.Database;

      string title = GetTitle("Generate Word-Document for Database", databaseName);

      // Word settings are kept apart from the DDL settings and saved only after StartByDocSettings
      // succeeds.
      IDocSettings settings = SettingsManager.LoadDocSettings();

      var dialog = new SettingsForGeneratorDialog()
      {
        ProductName = product,
        Title = title,
        FileFilter = "Word-Dociment (.doc)|*.doc",
        TwoPartOfFileName = "DatabaseDocumentation",
        FileDefaultExt = ".doc",
        DocSettings = settings,
        DatabaseName = databaseName,
        Icon = GetIcon("page_white_word.png"),
        Schemas = GetSchemas()
      };

      if (dialog.ShowDialog() != true)
      {
        return;
      }
      DescriptionManager descManager = new DescriptionManager();

      Cursor old = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Wait;

      try
      {
        descManager.StartByDocSettings(settings);

        MessageBox.Show(String.Format("Generating a Word-Document for Database {0} completed!", databaseName), title, MessageBoxButton.OK, MessageBoxImage.Asterisk);

        SettingsManager.SaveDocSettings(settings);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }
      finally
      {
        Mouse.OverrideCursor = old;
      }
    }

    /// <summary>
    /// liest alle vorhanden Schemas
    /// </summary>
    /// <returns></returns>
    private IList<string> GetSchemas()
    {
      // Schema names offered by the generator dialogs come from a new Database object loaded by
      // name on each call, independent of the tree.
      IList<string> strings = new List<string>();

      IConnDataStruct conn = ConnectionData.Instance.Data;

      Database database = new Database()
      {
        Name = conn.Database
      };

      // The loader fills the Schemas collection read below.
      DatabaseObjectLoader.Load(database);

      foreach (IDatabaseObject dbObject in database.Schemas)
      {
        strings.Add(dbObject.Name);
      }

      return strings;
    }

    /// <summary>
    /// WPF-TreeView generation
    /// </summary>
    private void TreViewLoad()
    {
      // Each call adds another server node; its selection event is wired before IsSelected is set,
      // so that selection can reach OnItemSelectedEnded.
      TviServer treeViewItem = new TviServer(ConnectionData.Instance.Data.Server, null, "server_database.png");
      treeViewItem.OnSelectedEnded += new RoutedEventHandler(OnItemSelectedEnded);
      treeView1.Items.Add(treeViewItem);
      treeViewItem.IsSelected = true;
      // Expands the server and then its first child; Items[0] requires the server node to have at
      // least one child, otherwise the exception is shown by mnuConnect_Click.
      treeViewItem.IsExpanded = true;
      ((TviBase)treeViewItem.Items[0]).IsExpanded = true;
    }

    private void OnItemSelectedEnded(object sender, RoutedEventArgs e)
    {
      try
      {
        // The sender must be a TviBase; events from nodes that are no longer selected are ignored.
        TviBase tviItem = (TviBase)sender;

        if (!tviItem.IsSelected)
        {
          return;
        }

        // Panes are reset first so nothing of the previous node remains if loading below fails.
        ClearDataGrid(false);       
        ClearOverviewBrowser(false);       
        ClearTextBox();

        // The sample tab is only for TviTable and TviView nodes, so for every other node type it
        // is left for the editor tab and hidden.
        if ((tviItem.GetType().Name != "TviTable") && (tviItem.GetType().Name != "TviView") && tabTablesample.IsSelected)
        {
          tabEditor.IsSelected = true;
        }

        if ((tviItem.GetType().Name == "TviTable") || (tviItem.GetType().Name == "TviView"))
        {
          tabTablesample.Visibility = Visibility.Visible;
        }
        else
        {
          tabTablesample.Visibility = Visibility.Collapsed;
        }

        // Nodes without a source object stop here after the reset.
        if (tviItem.SourceObject == null)
        {
          return;
        }

        if (tviItem.GetType().Name == "TviFolder" || tviItem.GetType().Name == "TviKey" || tviItem.GetType().Name == "TviParameter")
        {
          StringBuilder type = new StringBuilder(tviItem.GetType().Name);
          // Drops the first three characters of the type name, e.g. TviFolder becomes Folder;
          // these node types load no extended properties.
          string typeString = type.Remove(0, 3).ToString();

          txtSelectedObject.Text = String.Format("Selected {0} {1}", typeString, tviItem.Tag.ToString());
          sep1.Visibility        = Visibility.Visible;
        }
        else
        {
          // Extended properties are loaded into the source object before ShowTabs binds them to
          // the grid.
          ExtendedPropertyManager.Load(tviItem.SourceObject);
          ShowInfoField(tviItem);
          ShowTabs(tviItem.SourceObject);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, SettingsManager.AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    /// <summary>
    /// Refresh des selektierten Knotens mit F5
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void treeView1_KeyDown(object sender, KeyEventArgs e)
    {
      try
      {
        // F5 on the tree refreshes the selected node like the Refresh menu.
        if (e.Key == Key.F5)
        {
          mnuRefresh_Click(null, null);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, SettingsManager.AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    /// <summary>
    /// Daten im dataGrid1 speichern
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void treeView1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      try
      {
        if (treeView1.SelectedItem == null || ((TviBase)treeView1.SelectedItem).SourceObject == null)
        {
          return;
        }

        // This tunnelling preview event runs before the click can change the tree selection, so
        // unsaved edits are written for the node still selected.
        if (!((TviBase)treeView1.SelectedItem).SourceObject.IsSaved)
        {
          // Leaving Handled false lets the click go on and select the new node.
          e.Handled = false;
          SaveEp();
          dataGrid1.Items.Refresh();
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, SettingsManager.AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    /// <summary>
    /// remove servers from tree recursivly
    /// </summary>
    /// <param name="tviItem"></param>
    private void RemoveServer(TviBase tviItem)
    {
      // Walks up Parent links until a TviServer is found, then clears all panes forcibly and
      // removes that node; a node without a server ancestor removes nothing.
      if (tviItem.GetType().Name == "TviServer")
      {
        ClearDataGrid(true);
        ClearOverviewBrowser(true);
        ClearTextBox();
        
        treeView1.Items.Remove(tviItem);
      }
      else
      {
        if (tviItem.Parent != null)
        {
          RemoveServer((TviBase)tviItem.Parent);
        }
      }
    }

    private void SetReadOnlyColumn()
    {

    }

    /// <summary>
    /// Event Zeilenselektierung
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGrid1_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
    {
      SetReadOnlyColumn();
    }

    private void dataGrid1_CurrentCellChanged(object sender, EventArgs e)
    {
      SetReadOnlyColumn();
    }
    
    /// <summary>
    /// Event wenn Selektierung gewechselt wird
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        SaveEp();

        // Marking the routed selection event handled stops it from bubbling to ancestor
        // SelectionChanged handlers, which could otherwise rerun the node selection.
        e.Handled = true;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, SettingsManager.AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    private void dataGrid1_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
    {
      // Any edit start marks the source object unsaved so the next SaveEp writes it; a selected
      // tree node is required.
      TviBase tviBase = (TviBase)treeView1.SelectedItem;
      if (tviBase.SourceObject != null)
      {
        tviBase.SourceObject.IsSaved = false;
      }
    }

    private void btnEdit_Click(object sender, RoutedEventArgs e)
    {
      // Saving first commits any open edit before the selected row is read.
      SaveEp();

      // The new-item placeholder row has no property behind it and is recognised by its ToString
      // text.
      if (dataGrid1.SelectedItem.ToString() == "{NewItemPlaceholder}")
      {
        return;
      }

      ((TviBase) treeView1.SelectedItem).SourceObject.IsSaved = false;
      // The object is marked unsaved before the dialog so the SaveEp after it writes the value;
      // the dialog result is not checked.
      ExtendedProperty ep = (ExtendedProperty)dataGrid1.SelectedItem;
      new EpValueDialog() {Ep = ep}.ShowDialog();

      SaveEp();
      dataGrid1.Items.Refresh();
    }

    /// <summary>
    /// Selektierte Extended Property löschen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnDelete_Click(object sender, RoutedEventArgs e)
    {
      SaveEp();

      if (dataGrid1.SelectedItem.ToString() == "{NewItemPlaceholder}")
      {
        return;
      }

      TviBase tviBase = (TviBase)treeView1.SelectedItem;

      if (tviBase.IsSelected)
      {
        // Deletion goes through the manager together with the owning source object, then the grid
        // items are refreshed.
        ExtendedPropertyManager.Delete((ExtendedProperty)dataGrid1.SelectedItem, tviBase.SourceObject);
        dataGrid1.Items.Refresh();
      }
    }
    #endregion

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // At startup the overview browser gets the info page regardless of the selected tab.
      ClearOverviewBrowser(true);
    }

    /// <summary>
    /// Einfügen Zeile im DataGrid, einem neuen Namen zuweisen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGrid1_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
    {
      // A row that is not an ExtendedProperty yields null, which SetNextAllowedPropertyName
      // ignores.
      ExtendedProperty exProp = e.NewItem as ExtendedProperty;

      SetNextAllowedPropertyName(exProp);
    }

    /// <summary>
    /// Validiert eine neue eingegeben Zeile in der Extended Property, Eigenschaftsname
    /// </summary>
    /// <param name="exProp">Extended Property</param>
    private void SetNextAllowedPropertyName(ExtendedProperty exProp)
    {
      SetNextAllowedPropertyName(exProp, NEW_PROPERTY_DEFAULT_NAME);
    }
    
    /// <summary>
    /// Validiert eine neue eingegeben Zeile in der Extended Property, "New_Property" Name
    /// </summary>
    /// <param name="exProp">Extended Property</param>
    /// <param name="targetName">New_Property Name</param>
    private void SetNextAllowedPropertyName(ExtendedProperty exProp, string targetName)
    {
      if (exProp == null)
      {
        return;
      }

      // Counting starts at 1 and rises until no other row has the name, compared
      // case-insensitively; e.g. with NewProperty1 and newproperty2 present the result is
      // NewProperty3.
      int count = 1;
      string propertyName = targetName + count;

      // Without a bound list the first candidate, e.g. NewProperty1, is used.
      if (dataGrid1.ItemsSource != null)
      {
        // The row being named is excluded so it cannot clash with itself; rows with empty names
        // are skipped below.
        List<ExtendedProperty> epList = dataGrid1.ItemsSource.OfType<ExtendedProperty>().Where(itm => itm != exProp).ToList();

        while (epList.Any(x => !string.IsNullOrEmpty(x.Name) && x.Name.Equals(propertyName, StringComparison.InvariantCultureIgnoreCase)))
        {
          count++;
          propertyName = targetName + count;
        }
      }

      // Name is set even when the first candidate was free.
      exProp.Name = propertyName;
    }

    /// <summary>
    /// Wenn eine Extended Property eingegeben wird, erhält ein Name ein Index 1,2,3... wenn es eine Neu EP eingegeben wird
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGrid1_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
      // Only committed edits of the column headed Name are checked; cancelled edits and other
      // columns pass through.
      if (e.Column.Header.ToString() == "Name" && e.EditAction == DataGridEditAction.Commit)
      {
        TextBox textBox = e.EditingElement as TextBox;

        if (textBox == null)
        {
          return;
        }

        ExtendedProperty exProp = e.Row.Item as ExtendedProperty;

        // On a clash the typed text becomes the base, e.g. typing Owner while Owner exists gives
        // Owner1, or Owner2 if Owner1 is taken too.
        if (HasAnyOtherPropertyWithSameName(exProp, textBox.Text))
        {
          SetNextAllowedPropertyName(exProp, textBox.Text);
          // The adjusted name is written back into the editing box so the editor shows the same
          // value as the object.
          textBox.Text = exProp.Name;
        }
      }
    }

    /// <summary>
    /// Prueft, dass diese Eigenschaft eindeutig ist (bzw. sein wird)
    /// </summary>
    /// <param name="exProp">Extended Property</param>
    /// <param name="changedName">EP-Name</param>
    /// <returns>True wenn mindestens noch eine vorhanden ist</returns>
    private bool HasAnyOtherPropertyWithSameName(ExtendedProperty exProp, string changedName)
    {
      // No row or no bound list counts as no clash.
      if (exProp == null || dataGrid1.ItemsSource == null)
      {
        return false;
      }

      // Compares case-insensitively against every other row with a non-empty name, so Owner and
      // OWNER count as the same.
      return dataGrid1.ItemsSource.OfType<ExtendedProperty>()
        .Any(itm => itm != exProp
                      && !string.IsNullOrEmpty(itm.Name)
                      && itm.Name.Equals(changedName, StringComparison.InvariantCultureIgnoreCase));
    }
    #endregion
  }
}
