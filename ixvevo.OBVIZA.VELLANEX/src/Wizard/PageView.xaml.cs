using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ixvevo.OBVIZA.VELLANEX.Wizard
{
    /// <summary>
    /// Interaction logic for PageView.xaml: the password boxes hand their SecurePassword to the
    /// PageViewModel.
    /// </summary>
    public partial class PageView : UserControl
    {
        public PageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only the last character of the composed text is checked. A non-digit is dropped by
        /// marking the event handled.
        /// </summary>
        private void NumbersOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text, e.Text.Length - 1))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each change hands the box's SecurePassword to the view model. DataContext must be a
        /// PageViewModel, or the cast throws.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PageViewModel)DataContext).Password = ((PasswordBox)sender).SecurePassword;
        }

        private void PinPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PageViewModel)DataContext).Pin = ((PasswordBox)sender).SecurePassword;
        }

        private void ConfirmPinPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PageViewModel)DataContext).ConfirmPin = ((PasswordBox)sender).SecurePassword;
        }
    }
}
