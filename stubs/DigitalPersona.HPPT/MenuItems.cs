// Stand-in for the host program's plug-in framework (DigitalPersona.HPPT), which is not ours and is
// not rebuilt: the host's own tile and menu view models, which a plug-in configures.
using Caliburn.Micro;

namespace DigitalPersona.HPPT
{
    /// <summary>
    /// A tile on the host's home page that opens NavigationTarget.
    /// </summary>
    public class HomeTileViewModel : PropertyChangedBase, IExtension
    {
        public string Title { get; private set; }

        public string NavigationTarget { get; private set; }

        public object Icon { get; private set; }

        public void Configure(string title, string navigationTarget, object icon)
        {
            Title = title;
            NavigationTarget = navigationTarget;
            Icon = icon;
        }
    }

    /// <summary>
    /// An entry of the host's side menu; its target is in the registration's metadata.
    /// </summary>
    public class SideMenuSubItemViewModel : PropertyChangedBase, IExtension
    {
        public string Title { get; private set; }

        public void Configure(string title)
        {
            Title = title;
        }
    }

    /// <summary>
    /// A header of the host's side menu; its target is in the registration's metadata.
    /// </summary>
    public class SideMenuHeaderItemViewModel : PropertyChangedBase, IExtension
    {
        public string Title { get; private set; }

        public object Icon { get; private set; }

        public void Configure(string title, object icon)
        {
            Title = title;
            Icon = icon;
        }
    }
}
