using System.Reflection;
using System.Windows;

namespace SFP_GUI
{
    /// <summary>
    /// Interaction logic for About.xaml: the program's name and version.
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            lbl_version.Content = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
