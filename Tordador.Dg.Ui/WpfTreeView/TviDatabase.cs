using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;
using Tordador.Dg.Bll;
using Tordador.Dg.Dal;


namespace Tordador.Dg.Ui.WpfTreeView
{
    class TviDatabase : TviBase
    {

        #region Constructor
        //*******************************************************************************************************************************
        // Constructor 


        /// <summary>
        /// Initializes a new instance of the <see cref="TviDatabase"/> class.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="databaseObjectBase">The database object base.</param>
        /// <param name="iconName">Name of the icon.</param>
        public TviDatabase(String header, DatabaseObjectBase databaseObjectBase, String iconName)
            :base(header, databaseObjectBase, iconName)
        {            
            this.AddDummyItem();
        }
        #endregion



        #region Load Items
        //*******************************************************************************************************************************
        // Load Items


        /// <summary>
        /// Overrides Load Items method.
        /// Loads all children.
        /// </summary>
        public override void LoadItems()
        {
            Database database = (Database)this.SourceObject;

            // set key in connection manager
            ConnectionData.Instance.Data.Database = database.Name;

            this.LoadThis();

            this.Items.Add(this.GetItemFolder(TviBase.SCHEMAS,
                database.Schemas,
                DatabaseObjectDescTypeEnum.Schema));


            this.Items.Add(this.GetItemFolder(TviBase.ROLES,
                database.Roles,
                DatabaseObjectDescTypeEnum.Role));                

            this.Items.Add(this.GetItemFolder(TviBase.TABLES,
                database.Tables,                
                DatabaseObjectDescTypeEnum.Table));

            this.Items.Add(this.GetItemFolder(TviBase.VIEWS,
                database.Views,                
                DatabaseObjectDescTypeEnum.View));

            this.Items.Add(this.GetItemFolder(TviBase.STORED_PROCEDURES,
                database.Procedures,                
                DatabaseObjectDescTypeEnum.StoredProcedure));

            this.Items.Add(this.GetItemFolder(TviBase.TABLE_FUNCTIONS,
                database.Functions,                
                DatabaseObjectDescTypeEnum.TableValuedFunction));

            this.Items.Add(this.GetItemFolder(TviBase.SCALAR_FUNCTIONS,
                database.ScalarFunctions,                
                DatabaseObjectDescTypeEnum.ScalarFunction));
        }


        /// <summary>
        /// Gets the item folders.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <param name="objects">The objects.</param>
        /// <param name="cildrenType">Type of the cildren.</param>
        /// <returns></returns>
        private TviFolder GetItemFolder(String folderName, ObservableCollection<IDatabaseObject> objects, DatabaseObjectDescTypeEnum cildrenType)
        {
            TviFolder folder = new TviFolder(folderName, this.SourceObject, objects, cildrenType, "folder.png");
            folder.OnSelectedEnded += new RoutedEventHandler(RaiseSelectedEnded);

            return folder;
        }
        #endregion 



        #region Context Menu
        //*******************************************************************************************************************************
        // Context Menu


        /// <summary>
        /// Occurs when [preview mouse right button down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        public override void OnPreviewMouseRightButtonDow(Object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.Name = "DatabaseContextMenu";

            MenuItem menuItem = new MenuItem();
            menuItem.Header = "Generate DDL...";
            menuItem.DataContext = this;
            menuItem.Click += new RoutedEventHandler(OnGenerateDdlClick);
            

            contextMenu.Items.Add(menuItem);


            if (this.Equals(e.Source))
            {
                
                this.ContextMenu = contextMenu;
            }
            else
            {
                this.ContextMenu = null;
            }
        }
        #endregion



        #region Event Handling
        /// <summary>
        /// Called when [preview mouse double click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        public override void OnPreviewMouseDoubleClick(Object sender, MouseButtonEventArgs e)
        {
            SetDatabaseContext(sender);
        }


        /// <summary>
        /// Handles the Selected event of the OnSelected control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        public override void OnSelected(Object sender, RoutedEventArgs e)
        {
            SetDatabaseContext(sender);

            this.RaiseSelectedEnded(sender, e);
        }


        /// <summary>
        /// Makes this database the current one and runs the main window's Generate DDL-Script menu item.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnGenerateDdlClick(Object sender, RoutedEventArgs e)
        {
            SetDatabaseContext(this);

            ((MainWindow)Window.GetWindow(this)).mnuDdl.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        }


        /// <summary>
        /// Sets the database context.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void SetDatabaseContext(Object sender)
        {
            TviDatabase tvi = (TviDatabase)sender;

            ConnectionData.Instance.Data.Database = tvi.Tag.ToString();
        }
        #endregion        
    }
}
