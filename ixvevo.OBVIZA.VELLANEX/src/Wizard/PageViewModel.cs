using System.Security;
using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.VELLANEX.Components;
using ixvevo.OBVIZA.VELLANEX.Console;
using ixvevo.OBVIZA.VELLANEX.Helper;
using ixvevo.OBVIZA.VELLANEX.Logging;
using ixvevo.OBVIZA.VELLANEX.Properties;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Helper;

namespace ixvevo.OBVIZA.VELLANEX.Wizard
{
    /// <summary>
    /// Set-up wizard page: the choice to enable VELLANEX, the BIOS administrator password and the
    /// PIN (a new one, confirmed, when P21 is not provisioned yet). Leaving the page enrols: P21 when
    /// needed, then VELLANEX, then the default manifest.
    /// </summary>
    [Extension("C9A2D8C0-E83B-45D2-91F8-00010C5DC9C8", "BB2E9805-66DE-4592-83FE-D16484B7A08A", Order = 20)]
    public class PageViewModel : Screen, IExtension
    {
        private readonly IWindowManager m_WindowManager;
        private readonly IRequestElevation<IWmiElevatedObject> m_RequestElevation;
        /// <summary>
        /// Holds the PIN and its confirmation, so the page follows the PIN dialog's rules: create
        /// mode while P21 is not provisioned, enter mode once it is.
        /// </summary>
        private TpmPinViewModel m_PinRules;
        private ElevatedWrapper<IWmiElevatedObject> m_Elevation;
        private bool m_EnableVellanex;
        private bool m_IsP21Provisioned;
        private bool m_IsCompleted;

        public PageViewModel(IWindowManager windowManager, IRequestElevation<IWmiElevatedObject> requestElevation)
        {
            m_WindowManager = windowManager;
            m_RequestElevation = requestElevation;
            m_PinRules = new TpmPinViewModel(windowManager, true);
        }

        public override string DisplayName => Strings.AppTitle;

        public bool EnableVellanex
        {
            get => m_EnableVellanex;
            set
            {
                m_EnableVellanex = value;
                NotifyOfPropertyChange(nameof(EnableVellanex));
            }
        }

        /// <summary>
        /// The BIOS administrator password; P21 provisioning needs it.
        /// </summary>
        public SecureString Password { get; set; } = new SecureString();

        public SecureString Pin
        {
            get => m_PinRules.Pin;
            set
            {
                m_PinRules.Pin = value;
                NotifyOfPropertyChange(nameof(Pin));
                NotifyOfPropertyChange(nameof(Error));
            }
        }

        public SecureString ConfirmPin
        {
            get => m_PinRules.ConfirmPin;
            set
            {
                m_PinRules.ConfirmPin = value;
                NotifyOfPropertyChange(nameof(ConfirmPin));
                NotifyOfPropertyChange(nameof(Error));
            }
        }

        public string Error => m_PinRules.Error;

        /// <summary>
        /// True when P21 is provisioned already: the PIN is the existing one.
        /// </summary>
        public bool IsP21Provisioned
        {
            get => m_IsP21Provisioned;
            private set
            {
                m_IsP21Provisioned = value;
                NotifyOfPropertyChange(nameof(IsP21Provisioned));
            }
        }

        public bool IsCompleted
        {
            get => m_IsCompleted;
            private set
            {
                m_IsCompleted = value;
                NotifyOfPropertyChange(nameof(IsCompleted));
            }
        }

        protected override void OnActivate()
        {
            HpLogger.Log.TraceIn();
            base.OnActivate();
            m_Elevation = m_RequestElevation.Request();
            if (m_Elevation.Result == ElevationResult.Success)
            {
                uint provisionState;
                m_Elevation.Instance.Instance.GetP21State(out provisionState);
                IsP21Provisioned = (P21ProvisionState)provisionState == P21ProvisionState.Provisioned;
            }
            // The new rules take over what the password boxes handed over on an earlier visit.
            m_PinRules = new TpmPinViewModel(m_WindowManager, !IsP21Provisioned) { Pin = Pin, ConfirmPin = ConfirmPin };
            NotifyOfPropertyChange(nameof(Error));
            HpLogger.Log.TraceOut();
        }

        /// <summary>
        /// Enrols once, when VELLANEX is chosen, the PIN rules accept the PIN and elevation was granted.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            HpLogger.Log.TraceIn();
            base.OnDeactivate(close);
            if (EnableVellanex && !IsCompleted && m_PinRules.CanSubmit && m_Elevation.Result == ElevationResult.Success)
            {
                IsCompleted = Enroll(m_Elevation.Instance.Instance);
            }
            HpLogger.Log.TraceOut();
        }

        private bool Enroll(IWmiElevatedObject elevatedObject)
        {
            byte[] keyAuth = Pin.SecureStringToHashedByteArray();
            uint result = 0;
            if (!IsP21Provisioned)
            {
                result = elevatedObject.ProvisionP21(keyAuth, Password.ToActualString());
            }
            if (result == 0)
            {
                result = elevatedObject.ProvisionVellanex(keyAuth);
            }
            if (result == 0)
            {
                result = elevatedObject.SendManifestToBios(keyAuth, ManifestHelper.DefaultManifest);
            }
            return result == 0;
        }
    }
}
