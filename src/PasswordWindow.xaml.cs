using System.Windows;
using System.Windows.Controls;

namespace SFP_GUI
{
    /// <summary>
    /// Interaction logic for PasswordWindow.xaml
    /// </summary>
    public partial class PasswordWindow : Window
    {
        public bool PasswordVerified;
        public PasswordWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The password is compared as plain text against a literal embedded in the code.
            // PasswordVerified stays false if the window is closed without a match.
            if (passwordBox.Password == "PASSWORD_PLACEHOLDER")
            {
                PasswordVerified = true;
                this.Close();
            }
            else
            {
                PasswordVerified = false;
                MessageBox.Show("Wrong password. Try again.", "SFP", MessageBoxButton.OK, MessageBoxImage.Error);
                // A wrong entry clears the box and refocuses it so the user can retype at once.
                passwordBox.Password = "";
                passwordBox.Focus();
            }
        }


    }
}
