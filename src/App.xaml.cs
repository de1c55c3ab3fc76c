using System.Windows;

namespace SFP_GUI
{
    /// <summary>
    /// Interaction logic for App.xaml: starts MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
