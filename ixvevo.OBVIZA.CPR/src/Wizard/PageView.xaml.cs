/*
 * Code-behind for a wizard page that keeps user input in sync with its PageViewModel, which it
 * reads from DataContext. A cast fails if DataContext is anything else. The PasswordBox handlers
 * push each box's SecurePassword into the view model's Password, Pin and ConfirmPin on every
 * change. The visibility handlers clear the hidden boxes, and the link handler forwards clicks to
 * the view model.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ixvevo.OBVIZA.CPR.Wizard
{
    /// <summary>
    /// Interaction logic for PageView.xaml
    /// </summary>
    public partial class PageView : UserControl
    {
        public PageView()
        {
            InitializeComponent();            
        }

        private void NumbersOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the last character of the composed text is tested. Setting Handled stops a
            // non-digit from reaching the text box, so typing "7" passes and "x" is dropped.
            if (!char.IsDigit(e.Text, e.Text.Length - 1))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// PasswordBox passwords are not data-bound here, so each change is copied by hand into the
        /// view model as a SecureString.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
           "Microsoft.Security", "CA2119:SealMethodsThatSatisfyPrivateInterfaces",
           Justification = "Passwordbox justified because it is the pervasive control used for password capture by all other " +
                           "windows and it provides stronger security than binded text controls.")]
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PageViewModel)DataContext).Password = ((PasswordBox)sender).SecurePassword;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
           "Microsoft.Security", "CA2119:SealMethodsThatSatisfyPrivateInterfaces",
           Justification = "Passwordbox justified because it is the pervasive control used for password capture by all other " +
                           "windows and it provides stronger security than binded text controls.")]
        private void PinPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PageViewModel)DataContext).Pin = ((PasswordBox)sender).SecurePassword;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
           "Microsoft.Security", "CA2119:SealMethodsThatSatisfyPrivateInterfaces",
           Justification = "Passwordbox justified because it is the pervasive control used for password capture by all other " +
                           "windows and it provides stronger security than binded text controls.")]
        private void ConfirmPinPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PageViewModel)DataContext).ConfirmPin = ((PasswordBox)sender).SecurePassword;
        }

        private void BiosAdminPassword_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This tests the sender's own Visibility property, not IsVisible. The box is cleared
            // only when this element itself is set to Hidden or Collapsed, not when an ancestor
            // hides it.
            if (((UIElement)sender).Visibility != Visibility.Visible)
            {
                BiosAdminPasswordBox.Clear();
            }
        }

        private void PinPrompt_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (((UIElement)sender).Visibility != Visibility.Visible)
            {
                // Both PIN boxes are cleared together, so the entry and its confirmation are
                // always reset as a pair.
                PinPasswordBox.Clear();
                ConfirmPinPasswordBox.Clear();
            }
        }

        /// <summary>
        /// The action for the link is left entirely to the view model.
        /// </summary>
        private void LearnMoreLink_Click(object sender, RoutedEventArgs e)
        {
            ((PageViewModel)DataContext).LearnMore();
        }
    }
}
