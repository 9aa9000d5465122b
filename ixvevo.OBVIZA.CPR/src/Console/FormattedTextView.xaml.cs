using System.Windows;

namespace ixvevo.OBVIZA.CPR.Console
{
    /// <summary>
    /// Interaction logic for FormattedTextView.xaml
    /// </summary>
    public partial class FormattedTextView : Window
    {
        /// <summary>
        /// The XAML declares no content, so the window starts empty.
        /// </summary>
        public FormattedTextView()
        {
            InitializeComponent();
        }
    }
}
