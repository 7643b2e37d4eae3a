using System.Windows;

namespace Tordador.Dg.Ui
{
    /// <summary>
    /// Start of the program: App.xaml opens MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
