using System.Windows.Controls;

namespace ixvevo.OBVIZA.VELLANEX.Wizard
{
    public partial class ReviewView : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML.
        /// </summary>
        public ReviewView()
        {
            InitializeComponent();
        }
    }
}
