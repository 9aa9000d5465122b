using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.CPR.Properties;
using ixvevo.Platform.Shared.Helper;
using System.Security;

namespace ixvevo.OBVIZA.CPR.Console
{
    /// <summary>
    /// Asks for the BIOS administrator password and checks it against the firmware, counting the
    /// tries that are left.
    /// </summary>
    public sealed class BiosPasswordViewModel : Screen
    {
        private readonly IWindowManager m_WindowManager;
        private readonly IElevated<IWmiElevatedObject> m_ElevatedObject;
        private SecureString m_Password;
        private bool m_BiosAdminPasswordIsEnabled;
        private bool m_CanSubmit;
        private string m_InvalidPasswordText = string.Empty;
        /// <summary>
        /// Submit sets 0 once the password is accepted, Cancel sets 1; -1 means the window closed
        /// otherwise.
        /// </summary>
        private int m_Result = -1;

        /// <summary>
        /// With no tries left, the dialog opens already disabled and shows the no-more-tries
        /// message.
        /// </summary>
        public BiosPasswordViewModel(IWindowManager windowManager, IElevated<IWmiElevatedObject> elevatedObject)
        {
            m_WindowManager = windowManager;
            m_ElevatedObject = elevatedObject;

            if (m_ElevatedObject.Instance.BiosPasswordTriesLeft > 0)
            {
                BiosAdminPasswordIsEnabled = true;
            }
            else
            {
                BiosAdminPasswordIsEnabled = false;
                CanSubmit = false;
                InvalidPasswordText = Strings.NoMoreTriesLeftMessage;
            }
        }

        public SecureString Password
        {
            get { return m_Password; }
            set
            {
                if (ReferenceEquals(value, m_Password))
                {
                    return;
                }

                m_Password = value;
                CanSubmit = m_Password.Length > 0;
                NotifyOfPropertyChange();
            }
        }

        public bool BiosAdminPasswordIsEnabled
        {
            get { return m_BiosAdminPasswordIsEnabled; }
            set
            {
                if (value == m_BiosAdminPasswordIsEnabled)
                {
                    return;
                }

                m_BiosAdminPasswordIsEnabled = value;
                NotifyOfPropertyChange();
            }
        }

        public string InvalidPasswordText
        {
            get { return m_InvalidPasswordText; }
            set
            {
                if (value == m_InvalidPasswordText)
                {
                    return;
                }

                m_InvalidPasswordText = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Caliburn.Micro enables the Submit button only while this is true.
        /// </summary>
        public bool CanSubmit
        {
            get { return m_CanSubmit; }
            set
            {
                if (value == m_CanSubmit)
                {
                    return;
                }

                m_CanSubmit = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// A wrong password leaves the dialog open with the tries left, read after this attempt.
        /// </summary>
        public void Submit()
        {
            uint result = m_ElevatedObject.Instance.ValidateBiosPassword(Password.ToActualString());
            if (result != 0)
            {
                uint numTriesLeft = m_ElevatedObject.Instance.BiosPasswordTriesLeft;
                InvalidPasswordText = string.Format(Strings.InvalidBiosPasswordWithAttemptsMessage, numTriesLeft);
                if (numTriesLeft == 1)
                {
                    InvalidPasswordText = Strings.InvalidBiosPasswordWithOneAttemptMessage;
                }
                else if (numTriesLeft == 0)
                {
                    BiosAdminPasswordIsEnabled = false;
                    CanSubmit = false;
                    InvalidPasswordText = Strings.NoMoreTriesLeftMessage;
                }
            }
            else
            {
                m_Result = 0;
                TryClose();
            }
        }

        public void Cancel()
        {
            m_Result = 1;
            TryClose();
        }

        public int ShowDialog()
        {
            // Reset before each showing so an earlier run's result cannot leak into this one.
            m_Result = -1;
            m_WindowManager.ShowDialog(this);
            return m_Result;
        }
    }
}
