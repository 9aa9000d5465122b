using System.Windows.Controls;

namespace ixvevo.OBVIZA.CPR.Console
{
    /// <summary>
    /// Interaction logic for CprControlView.xaml
    /// </summary>
    public partial class CprControlView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the control has no code-behind logic.
        /// </summary>
        public CprControlView()
        {
			InitializeComponent();
		}
    }
}
