/*
 * Holds the PIN entry state for a modal dialog. Assigning a new Pin or ConfirmPin reruns
 * ValidatePin, which recomputes CanSubmit and Error from both values and the mode fixed at
 * construction. Submit and Cancel record a result and close the window. ShowDialog resets that
 * result, blocks while the window is open, and returns it. The entered SecureStrings stay readable
 * on the properties after the dialog closes.
 */
using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Windows;
using Caliburn.Micro;
using ixvevo.OBVIZA.VELLANEX.Helper;
using ixvevo.OBVIZA.VELLANEX.Logging;
using ixvevo.OBVIZA.VELLANEX.Properties;
using ixvevo.Platform.Shared.Helper;

namespace ixvevo.OBVIZA.VELLANEX.Console
{
    /// <summary>
    /// PIN dialog. In create mode (confirmPin) it needs a confirmation field and a longer minimum.
    /// </summary>
    public sealed class TpmPinViewModel : Caliburn.Micro.Screen
    {
        private readonly IWindowManager m_WindowManager;
        /// <summary>
        /// -1 means closed without Submit or Cancel, 0 is submit and 1 is cancel.
        /// </summary>
        private int m_Result = -1;
        private SecureString m_ConfirmPin;
        private SecureString m_Pin;
        private bool m_CanSubmit;
        private string m_Error;
        private string m_Title;

        /// <summary>
        /// Both SecureStrings start empty rather than null, so ValidatePin can read their Length
        /// before the view assigns anything. The mode is fixed here because ShowConfirmPin has no
        /// setter, and CanSubmit starts false.
        /// </summary>
        public TpmPinViewModel(IWindowManager windowManager, bool confirmPin)
        {
            m_WindowManager = windowManager;
            m_Pin = new SecureString();
            m_ConfirmPin = new SecureString();
            ShowConfirmPin = confirmPin;
            
            Title = confirmPin ? Strings.CreatePinTitle : Strings.EnterPinTitle; 
        }

        public void ForgotPin()
        {
            new FormattedTextViewModel(m_WindowManager, Strings.ForgotPinMessage).ShowDialog();
        }

        /// <summary>
        /// The PIN is not checked again here, so Submit relies on the CanSubmit guard, which
        /// Caliburn.Micro uses to enable the Submit action.
        /// </summary>
        public void Submit()
        {
            m_Result = 0;
            TryClose();
        }

        public bool CanSubmit
        {
            get => m_CanSubmit;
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

        public string Title
        {
            get => m_Title;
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

        public void Cancel()
        {
            m_Result = 1;
            TryClose();
        }

        public SecureString Pin
        {
            get => m_Pin;
            set
            {
                // Replacement by reference is what triggers validation; mutating the same
                // SecureString in place does not.
                if (ReferenceEquals(value, m_Pin))
                {
                    return;
                }

                m_Pin = value;
                ValidatePin();

                NotifyOfPropertyChange(nameof(Pin));
            }
        }

        public bool ShowConfirmPin { get;}

        public SecureString ConfirmPin
        {
            get => m_ConfirmPin;
            set
            {
                // Changing the confirmation also validates the pair again, so finishing the
                // confirm field alone can enable submit.
                if (ReferenceEquals(value, m_ConfirmPin))
                {
                    return;
                }

                m_ConfirmPin = value;
                ValidatePin();

                NotifyOfPropertyChange(nameof(ConfirmPin));
            }
        }

        public string Error
        {
            get => m_Error;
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

        public int ShowDialog()
        {
            // Reset before each showing so a result from an earlier showing is not returned again.
            m_Result = -1;

            m_WindowManager.ShowDialog(this);

            return m_Result;
        }

        private void ValidatePin()
        {
            var errorMessage = string.Empty;
            // Length range is 6–8 when creating a PIN and 4–8 when entering one.
            var minLength = ShowConfirmPin ? 6 : 4;
            // In create mode, for example, a PIN of length 5 fails the length check because 5 < 6,
            // so the length error is shown and submit stays disabled. In enter mode the same PIN
            // passes, because 5 falls within 4 to 8.
            if (Pin.Length > 0)
            {
                if (!Pin.IsValid())
                {
                    errorMessage = "PIN only supports numeric values";
                    CanSubmit = false;
                }
                else if (Pin.Length < minLength)
                {
                    // In enter mode, a PIN that is too short blocks submit silently, with no
                    // message.
                    errorMessage = ShowConfirmPin ? Strings.PinLengthError : string.Empty;
                    CanSubmit = false;
                }
                else if (Pin.Length > 8)
                {
                    errorMessage = "Maximum PIN length (8)";
                    CanSubmit = false;
                }
                else if (!ShowConfirmPin)
                {
                    CanSubmit = true;
                }
                else if (ConfirmPin.Length >= Pin.Length)
                {
                    // The two PINs are compared via hashes, so the plain text is not materialized
                    // for the comparison.
                    var hashedPin = Pin.SecureStringToHashedByteArray();
                    var hashedConfirmPin = ConfirmPin.SecureStringToHashedByteArray();
                    // A confirmation longer than the PIN reaches this comparison and fails it. For
                    // example, PIN 123456 and confirmation 1234567 show the mismatch error.
                    if (!hashedPin.SequenceEqual(hashedConfirmPin))
                    {
                        errorMessage = Strings.PinDoesNotMatchError;
                        CanSubmit = false;
                    }
                    else
                    {
                        CanSubmit = true;
                    }
                }
                else
                {
                    // Here the confirmation is still shorter than the PIN and is taken as
                    // unfinished, so submit is blocked with no message.
                    CanSubmit = false;
                }
            }
            else
            {
                CanSubmit = false;
            }

            // Error is written once, after all the checks, so each run sends at most one change
            // notification. An empty message clears any earlier error.
            Error = errorMessage;
            HpLogger.Log.Verbose($"CanSubmit: {CanSubmit}, Error = '{Error}' ");
        }
    }
}
