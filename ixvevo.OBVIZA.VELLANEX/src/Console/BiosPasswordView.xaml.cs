/*
 * A password-entry window that focuses its password box once loaded and copies the box's
 * SecurePassword into the view model whenever it changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace ixvevo.OBVIZA.VELLANEX.Console
{
    public partial class BiosPasswordView : Window
    {
        public BiosPasswordView()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.PasswordBox.Focus();
        }

        /// <summary>
        /// DataContext must be a BiosPasswordViewModel, or this cast throws.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((BiosPasswordViewModel)this.DataContext).Password = ((PasswordBox)sender).SecurePassword;
        }
    }
}
