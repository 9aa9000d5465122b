/*
 * Runs a modal dialog that collects a PIN and, in create mode, a confirmation of it. ShowDialog
 * resets the result and shows the window through the window manager. Submit sets the result to 0
 * and Cancel to 1, so any other close returns -1. The Pin and ConfirmPin setters take ownership of
 * each new SecureString, dispose the old one and rerun ValidatePin. ValidatePin sets CanSubmit,
 * which Caliburn.Micro's naming convention uses to enable the Submit action, and sets Error for
 * display.
 */
using Caliburn.Micro;
using ixvevo.OBVIZA.CPR.Helper;
using ixvevo.OBVIZA.CPR.Properties;
using ixvevo.Platform.Shared.Helper;
using System;
using System.Linq;
using System.Security;

namespace ixvevo.OBVIZA.CPR.Console
{
    /// <summary>
    /// Displays a dialog that allows the user to enter their 4 to 8 digit pin. This pin will be used to secure
    /// the encryption key that's stored in the local TPM.
    /// </summary>
    public sealed class TpmPinViewModel : Screen, IDisposable
    {
        #region - Fields -
        private readonly IWindowManager m_WindowManager;
        private SecureString m_ConfirmPin;
        private SecureString m_Pin;
        private bool m_CanSubmit;
        private string m_Error;
        private string m_Title;
        /// <summary>
        /// -1 means the window closed without Submit or Cancel; 0 means submitted and 1 means
        /// cancelled.
        /// </summary>
        private int m_Result = -1;
        #endregion

        /// <summary>
        /// When confirmPin is true the confirmation box is shown, it must match the PIN, and the
        /// create title is used; otherwise the enter title is used.
        /// </summary>
        public TpmPinViewModel(IWindowManager windowManager, bool confirmPin)
        {
            m_WindowManager = windowManager;

            // Both strings start empty and non-null, because ValidatePin reads their Length and
            // Dispose frees them.
            m_Pin = new SecureString();
            m_ConfirmPin = new SecureString();

            ShowConfirmPin = confirmPin;

            Title = confirmPin ? Strings.CreatePinTitle : Strings.EnterPinTitle;
        }



        /// <summary>
        /// This opens a nested modal message and leaves m_Result unchanged.
        /// </summary>
        public void ForgotPin()
        {
			// Show message that says you need to re-enrol to change pin.
			new FormattedTextViewModel(m_WindowManager, Strings.ForgotPinMessage).ShowDialog();
        }

        public void Submit()
        {
            // The result is set before TryClose so that ShowDialog reads it once the window has
            // closed.
            m_Result = 0;
            TryClose();
        }

        #region - Properties -
        public bool CanSubmit
        {
            get
            {
                return m_CanSubmit;
            }
            set
            {
                // Assigning an equal value returns early and raises no change notification.
                if (value == m_CanSubmit)
                {
                    return;
                }
                m_CanSubmit = value;
                NotifyOfPropertyChange();
            }
        }

        public string Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                if (value == m_Title)
                {
                    return;
                }
                m_Title = value;
                NotifyOfPropertyChange();
            }
        }

        #endregion

        public void Cancel()
        {
            m_Result = 1;
            TryClose();
        }

        #region - Properties -
        public SecureString Pin
        {
            get { return m_Pin; }
            set
            {
                if (value == m_Pin)
                {
                    return;
                }
                // Any SecureString replaced here is disposed, so a caller must not keep using one
                // it assigned earlier.
                m_Pin?.Dispose();
                m_Pin = value;
                ValidatePin();
                NotifyOfPropertyChange();
            }
        }

        public bool ShowConfirmPin { get; }

        public SecureString ConfirmPin
        {
            get { return m_ConfirmPin; }
            set
            {
                if (value == m_ConfirmPin)
                {
                    return;
                }
                m_ConfirmPin?.Dispose();
                m_ConfirmPin = value;
                ValidatePin();
                NotifyOfPropertyChange();
            }
        }

        public string Error
        {
            get
            {
                return m_Error;
            }
            set
            {
                if (value == m_Error)
                {
                    return;
                }
                m_Error = value;
                NotifyOfPropertyChange();
            }
        }



        #endregion

        /// <summary>
        /// This blocks until the window closes; resetting first means a reused instance does not
        /// return an old result.
        /// </summary>
        public int ShowDialog()
        {
            m_Result = -1;
            m_WindowManager.ShowDialog(this);
            return m_Result;
        }

        #region - Private Methods -
        /// <summary>
        /// Check that the pin values entered are valid
        /// </summary>
        private void ValidatePin()
        {
            // The error starts empty, so any path without a message clears the previous Error.
            string error = string.Empty;

            // An empty PIN disables Submit and shows no message.
            if (Pin.Length > 0)
            {
                if (!SecureStringHelper.IsValid(Pin))
                {
                    CanSubmit = false;
                }
                // starttask requires pin of 4 to 8 digits
                else if (Pin.Length < 4)
                {
                    // For example, the PIN "123" has length 3, which is below 4, so this message
                    // is shown.
                    error = Strings.PinLengthError;
                    CanSubmit = false;
                }

                else if (Pin.Length > 8)
                {
                    // More than 8 characters disables Submit and shows no message.
                    CanSubmit = false;
                }

                else if (!ShowConfirmPin)
                {
                    CanSubmit = true;
                }
                else
                {
					// check that pin confirmation is the same as the pin if we're showing it.
					if (ConfirmPin.Length >= Pin.Length)
                    {
                        // For example, with PIN "12345" and confirmation "12346", the hashes
                        // differ and the mismatch error is shown.
                        byte[] pinHash = ByteHelper.SecureStringToHashedByteArray(Pin);
                        byte[] confirmHash = ByteHelper.SecureStringToHashedByteArray(ConfirmPin);

                        if (!pinHash.SequenceEqual(confirmHash))
                        {
                            error = Strings.PinDoesNotMatchError;
                            CanSubmit = false;
                        }
                        else
                        {
                            CanSubmit = true;
                        }
                    }
                    else
                    {
                        // While the confirmation is still shorter than the PIN, no mismatch
                        // message is shown, so the user is not warned part-way through typing.
                        CanSubmit = false;
                    }
                }
            }
            else
            {
                CanSubmit = false;
            }

            Error = error;
        }
        #endregion

        #region IDisposable Support
        private bool _DisposedValue = false; // To detect redundant calls

        /// <summary>
        /// Only the explicit Dispose call frees the current SecureStrings; a replaced one is freed by
        /// the setter. The finalizer passes false and touches no managed objects.
        /// </summary>
        void Dispose(bool disposing)
        {
            // Further calls after the first do nothing.
            if (!_DisposedValue)
            {
                if (disposing)
                {
                    m_ConfirmPin?.Dispose();
                    m_Pin?.Dispose();
                }

                _DisposedValue = true;
            }
        }

        ~TpmPinViewModel()
        {
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            // The strings are already freed, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
