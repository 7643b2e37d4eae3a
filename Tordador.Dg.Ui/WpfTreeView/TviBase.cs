using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Reflection;
using System.IO;
using System.Windows.Media.Imaging;

using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;
using Tordador.Dg.Bll;


namespace Tordador.Dg.Ui.WpfTreeView
{
    public abstract class TviBase : TreeViewItem
    {

        #region Event
        //*******************************************************************************************************************************
        // Event


        public RoutedEventHandler OnSelectedEnded;


        /// <summary>
        /// Called when [selected].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        public abstract void OnSelected(Object sender, RoutedEventArgs e);


        /// <summary>
        /// Called when [pre double mouse click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        public abstract void OnPreviewMouseDoubleClick(Object sender, MouseButtonEventArgs e);
        #endregion



        #region Abstract Methods
        //*******************************************************************************************************************************
        // Abstract Methods


        /// <summary>
        /// Loads the items.
        /// </summary>
        public abstract void LoadItems();
        #endregion



        #region Variable
        //*******************************************************************************************************************************
        // Variable


        public const String DATABASES = "Databases";
        public const String SYSTEM_DATABASES = "System Databases";
        public const String SCHEMAS = "Schemas";
        public const String ROLES = "Roles";
        public const String TABLES = "Tables";
        public const String SYSTEM_TABLES = "System Tables";
        public const String VIEWS = "Views";
        public const String SYSTEM_VIEWS = "System Views";
        public const String STORED_PROCEDURES = "Stored Procedures";
        public const String SYSTEM_STORED_PROCEDURES = "System Stored Procedures";
        public const String TABLE_FUNCTIONS = "Table-valued Functions";
        public const String SYSTEM_TABLE_FUNCTIONS = "System Table-valued Functions";
        public const String SCALAR_FUNCTIONS = "Scalar-valued Functions";
        public const String SYSTEM_SCALAR_FUNCTIONS = "System Scalar-valued Functions";
        public const String AGGREGATE_FUNCTIONS = "Aggregate Functions";
        public const String COLUMNS = "Columns";
        public const String PARAMETERS = "Parameters";
        public const String KEYS = "Keys";
        public const String CONSTRAINTS = "Constraints";
        public const String TRIGGERS = "Triggers";
        public const String INDEXES = "Indexes";
        #endregion



        #region Public Properties
        //*******************************************************************************************************************************
        // Public Properties


        /// <summary>
        /// "DummyItem" string for dummy item.
        /// </summary>
        public String DUMMY = "DummyItem";


        /// <summary>
        /// Gets or sets a value indicating whether this instance is children loaded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is children loaded; otherwise, <c>false</c>.
        /// </value>
        private Boolean IsChildrenLoaded { get; set; }


        /// <summary>
        /// Gets or sets the original header.
        /// </summary>
        /// <value>The original header.</value>
        private String OriginalHeader { get; set; }


        /// <summary>
        /// Gets or sets the type of the children.
        /// </summary>
        /// <value>The type of the children.</value>
        public DatabaseObjectDescTypeEnum ChildrenType { get; set; }
        #endregion



        #region Public Properties with Backing Store
        //*******************************************************************************************************************************
        // Public Properties with Backing Store


        /// <summary>
        /// Gets or sets the source object.
        /// </summary>
        /// <value>The source object.</value>
        public IDatabaseObject SourceObject { get; set; }       
        #endregion
    


        #region Constructor
        //*******************************************************************************************************************************
        // Constructor


        /// <summary>
        /// Creates a TreeViewItem.
        /// </summary>
        /// <param name="header">The header.</param>        
        public TviBase(String header, IDatabaseObject databaseObjectBase, String iconName)
        {
            this.Selected += new RoutedEventHandler(this.OnSelected);
            this.Expanded += new RoutedEventHandler(this.OnExpanded);
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.OnPreviewMouseDoubleClick);
            this.PreviewMouseRightButtonDown += new MouseButtonEventHandler(this.OnPreviewMouseRightButtonDow);
            this.PreviewMouseDoubleClick += new MouseButtonEventHandler(this.OnPreviewMouseDoubleClick);

            this.Tag = header;
            this.OriginalHeader = header;
            this.SourceObject = databaseObjectBase;


            // set icon
            String executablePath = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            String iconFolder = string.Format("{0}\\{1}",Path.GetDirectoryName(executablePath), "Images");

            this.SetIcon(iconFolder, iconName);
        }




        private void SetIcon(String iconFolder, String iconName)
        {
            StackPanel stackPanel = new StackPanel();

            if (iconName != null)
            {
                Stream imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(String.Format("{0}.Images.{1}", "Tordador.Dg.Ui", iconName));


                stackPanel.Orientation = Orientation.Horizontal;

                PngBitmapDecoder pngDecode = new PngBitmapDecoder(imageStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                imageStream.Dispose();

                Image img = new Image();
                img.Height = 16;
                img.Source = pngDecode.Frames[0];

                stackPanel.Children.Add(img);
            }

            stackPanel.Children.Add(new TextBlock(new Run("  " + this.Tag.ToString())));

            this.Header = stackPanel;
        }
        #endregion



        #region Event Handling
        //*******************************************************************************************************************************
        // Event Handling


        /// <summary>
        /// Called when [expanded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        public void OnExpanded(Object sender, RoutedEventArgs e)
        {
            if (!this.IsChildrenLoaded)
            {
                this.DeleteDummyItem();
                this.LoadThis();
                this.LoadItems();
                this.IsChildrenLoaded = true;
            }
        }


        /// <summary>
        /// Occurs when [preview mouse right button down].
        /// Must be redefined in base class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        public virtual void OnPreviewMouseRightButtonDow(Object sender, MouseButtonEventArgs e)
        {
        }


        /// <summary>
        /// Load this instance.
        /// </summary>
        public void LoadThis()
        {
            Tordador.Dg.Bll.DatabaseObjectLoader.Load(this.SourceObject);
        }


        /// <summary>
        /// Raises the selected ended.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        public void RaiseSelectedEnded(Object sender, RoutedEventArgs e)
        {
            this.OnSelectedEnded(sender, e);
        }
        #endregion



        #region Dummy Item
        //*******************************************************************************************************************************
        // Dummy Item


        /// <summary>
        /// Adds a dummy item to the TreeView.
        /// </summary>
        public void AddDummyItem()
        {
            TreeViewItem item = new TreeViewItem();
            item.Header = DUMMY;
            this.Items.Add(item);
        }


        /// <summary>
        /// Dels the dummy item.
        /// </summary>
        public void DeleteDummyItem()
        {
            if (this.HasItems)
            {
                this.Items.Remove(this.Items[0]);
            }
        }
        #endregion



        #region Refresh Node
        //*******************************************************************************************************************************
        // Refresh Node


        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            this.Items.Clear();

            if (this.SourceObject != null)
            {
                this.SourceObject.IsLoaded = false;
                this.SourceObject.IsOverviewCreated = false;
                this.SourceObject.IsExtendedPropertiesLoaded = false;
            }

            this.LoadThis();
            this.LoadItems();
            this.Items.Refresh();
            this.IsChildrenLoaded = true;
        }
        #endregion
    }
}
