// Stand-in for Caliburn.Micro 3 (not served as a package): only the members this project calls.
// WPF windows cannot open on this platform, so WindowManager shows nothing.
using System.Collections.Generic;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>
    /// Stands in for the WPF window manager: the dialog's model is activated, nobody can answer it,
    /// so it is closed again and the dialog reports no result.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            (rootModel as IActivate)?.Activate();
            (rootModel as IDeactivate)?.Deactivate(true);
            return null;
        }
    }
}
