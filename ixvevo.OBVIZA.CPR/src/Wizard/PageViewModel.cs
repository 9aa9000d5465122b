using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.CPR.Components;
using ixvevo.OBVIZA.CPR.Console;
using ixvevo.OBVIZA.CPR.Logging;
using ixvevo.OBVIZA.CPR.Properties;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Helper;
using System.Security;

namespace ixvevo.OBVIZA.CPR.Wizard
{
    /// <summary>
    /// The set-up wizard's page: turns platform recovery on with the BIOS administrator password and
    /// a new TPM PIN. Enrolment runs when the wizard leaves the page; ReviewViewModel shows whether it
    /// succeeded.
    /// </summary>
    [Extension("6023BCFD-F4DB-4D9A-83F1-B9F7066697E5", "BB2E9805-66DE-4592-83FE-D16484B7A08A", Order = 10)]
    public sealed class PageViewModel : Screen, IExtension
    {
        private readonly IWindowManager m_WindowManager;
        private readonly IRequestElevation<IWmiElevatedObject> m_RequestElevation;
        /// <summary>
        /// Holds the PIN and its confirmation, so the page follows the create-mode rules of the PIN
        /// dialog.
        /// </summary>
        private readonly TpmPinViewModel m_PinRules;
        private bool m_EnableCprCheckBox;

        public PageViewModel(IWindowManager windowManager, IRequestElevation<IWmiElevatedObject> requestElevation)
        {
            m_WindowManager = windowManager;
            m_RequestElevation = requestElevation;
            m_PinRules = new TpmPinViewModel(windowManager, true);
        }

        public override string DisplayName => Strings.AppName;

        #region - Properties -
        public bool EnableCprCheckBox
        {
            get { return m_EnableCprCheckBox; }
            set
            {
                if (value == m_EnableCprCheckBox)
                {
                    return;
                }
                m_EnableCprCheckBox = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// The BIOS administrator password; only P21 provisioning uses it.
        /// </summary>
        public SecureString Password { get; set; } = new SecureString();

        public SecureString Pin
        {
            get { return m_PinRules.Pin; }
            set
            {
                m_PinRules.Pin = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(Error));
            }
        }

        public SecureString ConfirmPin
        {
            get { return m_PinRules.ConfirmPin; }
            set
            {
                m_PinRules.ConfirmPin = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(Error));
            }
        }

        public string Error => m_PinRules.Error;

        /// <summary>
        /// True once the last enrolment has activated platform recovery.
        /// </summary>
        public bool IsCompleted { get; private set; }
        #endregion

        public void LearnMore()
        {
            new FormattedTextViewModel(m_WindowManager, Strings.LearnMoreMessage).ShowDialog();
        }

        /// <summary>
        /// Enrols when platform recovery is chosen and the PIN is valid.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            HpLogger.Log.TraceIn();
            base.OnDeactivate(close);

            if (EnableCprCheckBox && m_PinRules.CanSubmit)
            {
                Enrol();
            }

            HpLogger.Log.TraceOut();
        }

        /// <summary>
        /// Provisions P21 when it is not yet, then activates platform recovery with the defaults.
        /// </summary>
        private void Enrol()
        {
            IsCompleted = false;

            var elevation = m_RequestElevation.Request();
            if (elevation.Result != ElevationResult.Success)
            {
                return;
            }

            var elevatedObject = elevation.Instance.Instance;
            byte[] keyAuth = ByteHelper.SecureStringToHashedByteArray(Pin);
            uint provisionState;
            uint ret = elevatedObject.GetP21State(out provisionState);
            if (ret == 0 && provisionState == (uint)P21ProvisionState.NotProvisioned)
            {
                ret = elevatedObject.ProvisionP21(keyAuth, Password.ToActualString());
            }

            if (ret == 0)
            {
                ret = elevatedObject.ActivateCpr(keyAuth);
            }

            IsCompleted = ret == 0;
            HpLogger.Log.Verbose($"Enrol: {ret}");
        }
    }
}
