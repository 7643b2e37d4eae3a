/*
 * The constructor must call InitializeComponent first, because in WPF that call loads the XAML and
 * sets the named fields txtProduct and txtVersion that the next lines fill; the OK button only
 * closes the window.
 */
using System.Windows;
using Tordador.Dg.Cfg;

namespace Tordador.Dg.Ui
{
    /// <summary>
    /// Help > About: shows the product name and version from SettingsManager.
    /// </summary>
    public partial class AboutSSEPE : Window
    {
        public AboutSSEPE()
        {
            InitializeComponent();
            Title = string.Format("About {0}", SettingsManager.AssemblyProduct);
            txtProduct.Text = SettingsManager.AssemblyProduct;
            txtVersion.Text = string.Format("Version: {0}", SettingsManager.AssemblyVersion);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
