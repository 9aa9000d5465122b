/*
 * Restricts and forwards PIN input for the PIN dialog window. It puts focus on the first PIN box
 * when loaded, blocks typed text whose last character is not a digit, and copies each box's
 * SecurePassword into the TpmPinViewModel held as DataContext, which re-validates on every change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ixvevo.OBVIZA.CPR.Console
{
    /// <summary>
    /// Interaction logic for TpmPinView.xaml
    /// </summary>
    public partial class TpmPinView : Window
    {
        public TpmPinView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focusing the PIN box on load lets the user type at once without clicking.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            PinPasswordBox.Focus();
        }

        /// <summary>
        /// The cast assumes DataContext is a TpmPinViewModel; the view model disposes the
        /// SecureString it held before.
        /// </summary>
        private void PinPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((TpmPinViewModel)DataContext).Pin = ((PasswordBox)sender).SecurePassword;
        }

        private void ConfirmPinPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((TpmPinViewModel)DataContext).ConfirmPin = ((PasswordBox)sender).SecurePassword;
        }

        private void NumbersOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the last character of the composed text is checked, so "1a" would be blocked
            // but "a1" would not.
            if (!Char.IsDigit(e.Text, (e.Text.Length - 1)))
            {
                e.Handled = true;
            }
        }
    }
}
