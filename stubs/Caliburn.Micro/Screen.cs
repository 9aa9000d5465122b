// Stand-in for Caliburn.Micro 3 (not served as a package): only the members this project calls.
namespace Caliburn.Micro
{
    /// <summary>
    /// Lets a conductor (the host, or the window manager) activate a screen.
    /// </summary>
    public interface IActivate
    {
        bool IsActive { get; }
        void Activate();
    }

    /// <summary>
    /// Lets a conductor deactivate a screen, and close it when close is true.
    /// </summary>
    public interface IDeactivate
    {
        void Deactivate(bool close);
    }

    /// <summary>
    /// A view model with a display name and an activation life cycle, as a conductor drives it.
    /// </summary>
    public class Screen : PropertyChangedBase, IActivate, IDeactivate
    {
        private string m_DisplayName;

        public virtual string DisplayName
        {
            get { return m_DisplayName; }
            set
            {
                m_DisplayName = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsActive { get; private set; }

        public void Activate()
        {
            if (IsActive)
            {
                return;
            }

            IsActive = true;
            OnActivate();
        }

        public void Deactivate(bool close)
        {
            if (!IsActive)
            {
                return;
            }

            IsActive = false;
            OnDeactivate(close);
        }

        /// <summary>
        /// Closes the screen: a dialog shown by the window manager ends here.
        /// </summary>
        public virtual void TryClose(bool? dialogResult = null)
        {
            Deactivate(true);
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }
    }
}
