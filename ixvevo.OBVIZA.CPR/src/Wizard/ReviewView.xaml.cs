using System.Windows.Controls;

namespace ixvevo.OBVIZA.CPR.Wizard
{
    /// <summary>
    /// Interaction logic for ReviewView.xaml
    /// </summary>
    public partial class ReviewView : UserControl
    {
        public ReviewView()
        {
            InitializeComponent();
        }
    }
}
