/*
 * Code-behind for a PIN entry view: it focuses the PIN box on load, pushes each box's
 * SecurePassword into the TpmPinViewModel in DataContext on every change, and blocks non-digit
 * input.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ixvevo.OBVIZA.VELLANEX.Console
{
    /// <summary>
    /// Interaction logic for TpmPinView.xaml
    /// </summary>
    public partial class TpmPinView
    {
        public TpmPinView()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.PinPasswordBox.Focus();
        }

        /// <summary>
        /// Precondition: DataContext must be a TpmPinViewModel, or the cast throws.
        /// </summary>
        private void PinPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((TpmPinViewModel)this.DataContext).Pin = ((PasswordBox)sender).SecurePassword;
        }

        private void ConfirmPinPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((TpmPinViewModel)this.DataContext).ConfirmPin = ((PasswordBox)sender).SecurePassword;
        }

        private void NumbersOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Allow for digits only in numeric password boxes
            if (!char.IsDigit(e.Text, e.Text.Length - 1))
            {
                // Marking the event handled stops the text from reaching the box, so a non-digit
                // never enters the PIN.
                e.Handled = true;
            }
        }
    }
}
