using System.Windows;
using Tordador.Dg.Bo2;

namespace Tordador.Dg.Ui
{
    /// <summary>
    /// Edits the Value of one extended property in a multi-line box; OK writes it back into Ep,
    /// Cancel leaves Ep as it was.
    /// </summary>
    public partial class EpValueDialog : Window
    {
        public ExtendedProperty Ep { get; set; }

        public EpValueDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = Ep.Name;
            txtValue.Text = Ep.Value;
            txtValue.Focus();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Ep.Value = txtValue.Text;
            DialogResult = true;
        }
    }
}
