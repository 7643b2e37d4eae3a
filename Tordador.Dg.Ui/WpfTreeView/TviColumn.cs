using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;

using Tordador.Dg.Bll;


namespace Tordador.Dg.Ui.WpfTreeView
{
    class TviColumn : TviBase
    {

        #region Constructor
        //*******************************************************************************************************************************
        // Constructor


        /// <summary>
        /// Initializes a new instance of the <see cref="TviColumn"/> class.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="databaseObjectBase">The database object base.</param>
        /// <param name="iconName">Name of the icon.</param>
        public TviColumn(String header, DatabaseObjectBase databaseObjectBase, String iconName)
            : base(header, databaseObjectBase, iconName)
        {
        }
        #endregion



        #region Event Handling
        //*******************************************************************************************************************************
        // Event Handling


        /// <summary>
        /// Called when [preview mouse double click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        public override void OnPreviewMouseDoubleClick(Object sender, MouseButtonEventArgs e)
        {
        }


        /// <summary>
        /// Overrides OnSelected event.
        /// Loads this object when selected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        public override void OnSelected(Object sender, RoutedEventArgs e)
        {
            if (((TviBase)sender).IsSelected)
            {
                LoadThis();
            }
            RaiseSelectedEnded(sender, e);
        }


        /// <summary>
        /// Loads the items.
        /// </summary>
        public override void LoadItems()
        {
        }
        #endregion
    }
}
