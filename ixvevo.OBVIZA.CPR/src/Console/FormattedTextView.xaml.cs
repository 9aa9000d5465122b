using System.Windows;

namespace ixvevo.OBVIZA.CPR.Console
{
    /// <summary>
    /// Interaction logic for FormattedTextView.xaml
    /// </summary>
    public partial class FormattedTextView : Window
    {
        public FormattedTextView()
        {
            InitializeComponent();
        }
    }
}
