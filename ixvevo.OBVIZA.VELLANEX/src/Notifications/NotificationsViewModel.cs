using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.VELLANEX.Properties;

namespace ixvevo.OBVIZA.VELLANEX.Notifications
{
    /// <summary>
    /// The "VELLANEX.Notifications" page that the side menu header opens.
    /// </summary>
    [Extension("VELLANEX.Notifications", "F9F00C3B-9593-4674-A63B-5B60C3B92F68")]
    public sealed class NotificationsViewModel : Screen, IExtension, INavigationExtension
    {
        public override string DisplayName => Strings.Notifications;
    }
}
