/*
 * WPF user control whose content comes entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace ixvevo.OBVIZA.VELLANEX.Notifications
{
    public partial class NotificationsView : UserControl
    {
        public NotificationsView()
        {
            // Builds the visual tree declared in XAML.
            InitializeComponent();
        }
    }
}
