/*
 * A window whose code-behind only loads its markup.
 */
using System.Windows;

namespace ixvevo.OBVIZA.VELLANEX.Console
{
    public partial class FormattedTextView : Window
    {
        public FormattedTextView()
        {
            this.InitializeComponent();
        }
    }
}
