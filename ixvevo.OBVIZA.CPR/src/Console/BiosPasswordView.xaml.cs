/*
 * Password dialog code-behind: it focuses the password box once loaded and copies the box's secure
 * password into the view model on each change.
 */
using ixvevo.OBVIZA.CPR.Logging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ixvevo.OBVIZA.CPR.Console
{
    /// <summary>
    /// Interaction logic for BiosPasswordView.xaml
    /// </summary>
    public partial class BiosPasswordView : Window
    {
        public BiosPasswordView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            PasswordBox.Focus();
        }

        /// <summary>
        /// DataContext must already be a BiosPasswordViewModel, or this cast throws.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((BiosPasswordViewModel)DataContext).Password = ((PasswordBox)sender).SecurePassword;
        }
    }
}
