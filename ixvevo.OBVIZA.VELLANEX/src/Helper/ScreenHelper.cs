using System.Windows;
using ixvevo.OBVIZA.VELLANEX.Properties;

namespace ixvevo.OBVIZA.VELLANEX.Helper
{
    /// <summary>
    /// Prompts the user from view model code.
    /// </summary>
    public sealed class ScreenHelper
    {
        /// <summary>
        /// Asks a yes/no question: true for yes, false for no.
        /// </summary>
        public bool? ShowMessagePrompt(string text)
        {
            return MessageBox.Show(text, Strings.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }
}
