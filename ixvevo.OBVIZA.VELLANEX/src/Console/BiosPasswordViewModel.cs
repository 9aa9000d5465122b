/*
 * Runs a modal dialog that asks for the BIOS admin password and checks it through an elevated WMI
 * object. The constructor and Submit both read the remaining try count and, when it reaches zero,
 * disable entry and submission and show a no-more-tries message. Setting Password enables
 * submission when it is non-empty. ShowDialog blocks until Submit accepts the password or Cancel
 * runs, then returns the result code those methods stored.
 */
using Caliburn.Micro;
using DigitalPersona.HPPT;
using System.Diagnostics.CodeAnalysis;
using System.Security;

using ixvevo.OBVIZA.VELLANEX.Helper;
using ixvevo.Platform.Shared.Helper;

namespace ixvevo.OBVIZA.VELLANEX.Console
{
    /// <summary>
    /// ViewModel for enter Bios password
    /// </summary>
    public sealed class BiosPasswordViewModel : Screen
    {
        private readonly IWindowManager _WindowManager;
        private readonly IElevated<IWmiElevatedObject> _ElevatedObject;
        private SecureString _Password;
        private bool _BiosAdminPasswordIsEnabled;

        private bool _CanSubmit = false;
        private string _InvalidPasswordText = string.Empty;
        /// <summary>
        /// Dialog outcome: 0 when the password is accepted, 1 when cancelled, and -1 when the
        /// window closes by any other route.
        /// </summary>
        private int _Result = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="windowManager"></param>
        /// <param name="elevatedObject"></param>
        public BiosPasswordViewModel(IWindowManager windowManager, IElevated<IWmiElevatedObject> elevatedObject)
        {
            _WindowManager = windowManager;
            _ElevatedObject = elevatedObject;

            // The try count is read once at construction, so a dialog opened with zero tries left
            // starts with input disabled.
            if (_ElevatedObject.Instance.BiosPasswordTriesLeft > 0)
                BiosAdminPasswordIsEnabled = true;
            else
            {
                BiosAdminPasswordIsEnabled = false;
                CanSubmit = false;
                InvalidPasswordText = Properties.Strings.NoMoreTriesLeftMessage;
            }
        }

        /// <summary>
        /// Property for the password value
        /// </summary>
        public SecureString Password
        {
            get { return _Password; }
            set
            {
                // Reference comparison: mutating the same SecureString instance does not re-run
                // this setter, so CanSubmit is recalculated only when a new instance is assigned.
                if (ReferenceEquals(value, _Password))
                    return;

                _Password = value;
                // Caliburn.Micro uses CanSubmit as the guard for the Submit action, so an empty
                // password leaves the submit button disabled.
                CanSubmit = _Password.Length > 0;
                NotifyOfPropertyChange(nameof(Password));
            }
        }

        /// <summary>
        /// Property for bios password enabled
        /// </summary>
        public bool BiosAdminPasswordIsEnabled
        {
            get { return _BiosAdminPasswordIsEnabled; }
            set
            {
                if (value != _BiosAdminPasswordIsEnabled)
                {
                    _BiosAdminPasswordIsEnabled = value;
                    NotifyOfPropertyChange(nameof(BiosAdminPasswordIsEnabled));
                }
            }
        }

        /// <summary>
        /// Property for the invalid password text
        /// </summary>
        public string InvalidPasswordText
        {
            get { return _InvalidPasswordText; }

            set
            {
                if (value != _InvalidPasswordText)
                {
                    _InvalidPasswordText = value;
                    NotifyOfPropertyChange(nameof(InvalidPasswordText));
                }
            }
        }

        /// <summary>
        /// Submit command.
        /// </summary>
        public void Submit()
        {
            uint result = _ElevatedObject.Instance.ValidateBiosPassword(Password.ToActualString());
            // Any nonzero result from ValidateBiosPassword is treated as a rejected password.
            if (result != 0)
            {
                // The count is read again after the failed attempt. With 3 left, the formatted
                // message shows 3. With 1 left, the single-attempt text replaces it. With 0 left,
                // input is disabled and the no-more-tries text is shown.
                uint numTriesLeft = _ElevatedObject.Instance.BiosPasswordTriesLeft;
                InvalidPasswordText = string.Format(Properties.Strings.InvalidBiosPasswordWithAttemptsMessage, numTriesLeft);
                if (numTriesLeft == 1)
                    InvalidPasswordText = Properties.Strings.InvalidBiosPasswordWithOneAttemptMessage;
                else if (numTriesLeft == 0)
                {
                    BiosAdminPasswordIsEnabled = false;
                    CanSubmit = false;
                    InvalidPasswordText = Properties.Strings.NoMoreTriesLeftMessage;
                }
            }
            else
            {
                // Set before TryClose so that ShowDialog, which returns once the window closes,
                // sees 0.
                _Result = 0;
                TryClose();
            }
        }

        /// <summary>
        /// Determines whether the user can submit their pass code
        /// </summary>
        public bool CanSubmit
        {
            get { return _CanSubmit; }
            set
            {
                if (value == _CanSubmit)
                    return;

                _CanSubmit = value;
                NotifyOfPropertyChange(nameof(CanSubmit));
            }
        }

        /// <summary>
        /// Cancel command
        /// </summary>
        public void Cancel()
        {
            _Result = 1;
            TryClose();
        }

        /// <summary>
        /// Shows this in a window and returns the window hresult
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Microsoft.Globalization.LocalizableAttribute.set_AllFlags", Justification = "We don't want this localized")]
        public int ShowDialog()
        {
            // Reset on every call so that reusing this instance never returns the outcome of an
            // earlier dialog.
            _Result = -1;
            _WindowManager.ShowDialog(this);
            return _Result;
        }
    }
}
