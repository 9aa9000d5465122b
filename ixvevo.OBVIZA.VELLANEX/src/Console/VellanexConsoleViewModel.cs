using System.ComponentModel;
using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.VELLANEX.Components;
using ixvevo.OBVIZA.VELLANEX.Data;
using ixvevo.OBVIZA.VELLANEX.Helper;
using ixvevo.OBVIZA.VELLANEX.Logging;
using ixvevo.OBVIZA.VELLANEX.Properties;
using ixvevo.OBVIZA.VELLANEX.ViewModels;
using ixvevo.Platform.Shared.Bios.HardwarePersistence;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Helper;

namespace ixvevo.OBVIZA.VELLANEX.Console
{
    /// <summary>
    /// The "VELLANEX.Console" page: the P21 and VELLANEX state, and the manifest the BIOS holds (the
    /// default one when it holds none) for editing and sending back.
    /// </summary>
    [Extension("VELLANEX.Console", "F9F00C3B-9593-4674-A63B-5B60C3B92F68")]
    public sealed class VellanexConsoleViewModel : Screen, IExtension
    {
        private readonly IWindowManager m_WindowManager;
        private readonly IRequestElevation<IWmiElevatedObject> m_RequestElevation;
        private readonly IManifestManager m_ManifestManager;
        /// <summary>
        /// Null while elevation is missing; every BIOS action goes through it.
        /// </summary>
        private IElevated<IWmiElevatedObject> m_Elevated;
        /// <summary>
        /// The manifest as last read, so Cancel can rebuild the tree from it.
        /// </summary>
        private byte[] m_ManifestBytes;
        private RegistrationState m_State;
        private ManifestViewModel m_Manifest;
        private string m_VersionText;

        public VellanexConsoleViewModel(IWindowManager windowManager, IRequestElevation<IWmiElevatedObject> requestElevation,
            IManifestManager manifestManager)
        {
            m_WindowManager = windowManager;
            m_RequestElevation = requestElevation;
            m_ManifestManager = manifestManager;
        }

        public override string DisplayName => Strings.AppTitle;

        public RegistrationState State
        {
            get => m_State;
            private set
            {
                m_State = value;
                NotifyOfPropertyChange(nameof(State));
            }
        }

        public ManifestViewModel Manifest
        {
            get => m_Manifest;
            private set
            {
                m_Manifest = value;
                // Edits in the tree or the settings change what the buttons may do.
                if (m_Manifest != null)
                {
                    m_Manifest.PropertyChanged += ManifestChanged;
                    m_Manifest.Children.Apply(category => category.PropertyChanged += ManifestChanged);
                }
                NotifyOfPropertyChange(nameof(Manifest));
                ManifestChanged(this, null);
            }
        }

        public string VersionText
        {
            get => m_VersionText;
            private set
            {
                m_VersionText = value;
                NotifyOfPropertyChange(nameof(VersionText));
            }
        }

        public bool CanSubmitButton => Manifest != null && Manifest.HasChanged;

        public bool CanDefaultButton => Manifest != null && !Manifest.IsDefault;

        public bool CanDeactivateButton => m_Elevated != null;

        public bool CanRebootButton => m_Elevated != null;

        protected override void OnActivate()
        {
            HpLogger.Log.TraceIn();
            base.OnActivate();
            ReadState();
            HpLogger.Log.TraceOut();
        }

        /// <summary>
        /// Puts the default manifest's choices in the tree; nothing is sent until Submit.
        /// </summary>
        public void DefaultButton()
        {
            Manifest.ResetToDefault();
        }

        /// <summary>
        /// Drops the edits: the tree is built again from the manifest as last read.
        /// </summary>
        public void CancelButton()
        {
            LoadManifest();
        }

        /// <summary>
        /// Sends the edited manifest to the BIOS; once stored it is read back as the new baseline.
        /// </summary>
        public void SubmitButton()
        {
            HpLogger.Log.TraceIn();
            byte[] keyAuth;
            if (Authorize(out keyAuth) &&
                m_Elevated.Instance.SendManifestToBios(keyAuth, m_ManifestManager.Write(Manifest.ToManifestObject())) == 0)
            {
                ReadState();
            }
            HpLogger.Log.TraceOut();
        }

        public void DeactivateButton()
        {
            HpLogger.Log.TraceIn();
            byte[] keyAuth;
            if (Authorize(out keyAuth) && m_Elevated.Instance.DeactivateVellanex(keyAuth) == 0)
            {
                ReadState();
            }
            HpLogger.Log.TraceOut();
        }

        public void RebootButton()
        {
            m_Elevated.Instance.Reboot();
        }

        /// <summary>
        /// Elevation, then the state and the manifest from the BIOS.
        /// </summary>
        private void ReadState()
        {
            ElevatedWrapper<IWmiElevatedObject> elevation = m_RequestElevation.Request();
            m_Elevated = elevation.Result == ElevationResult.Success ? elevation.Instance : null;
            NotifyOfPropertyChange(nameof(CanDeactivateButton));
            NotifyOfPropertyChange(nameof(CanRebootButton));
            if (m_Elevated == null)
            {
                State = RegistrationState.ElevationRequired;
                Manifest = null;
                return;
            }

            State = GetRegistrationState(m_Elevated.Instance);
            if (m_Elevated.Instance.GetManifestFromBios(out m_ManifestBytes) != 0)
            {
                m_ManifestBytes = ManifestHelper.DefaultManifest;
            }
            LoadManifest();
        }

        private void LoadManifest()
        {
            ManifestObject manifest = m_ManifestManager.Read(m_ManifestBytes);
            VersionText = manifest.Version.ToString();
            Manifest = new ManifestViewModel(manifest, m_ManifestManager.Read(ManifestHelper.DefaultManifest), new ScreenHelper());
        }

        /// <summary>
        /// An unreadable state is an unsupported system; P21 must be provisioned before VELLANEX
        /// has a state of its own.
        /// </summary>
        private static RegistrationState GetRegistrationState(IWmiElevatedObject elevatedObject)
        {
            uint provisionState;
            IComBiosVellanexState vellanexState;
            if (elevatedObject.GetP21State(out provisionState) != 0 || elevatedObject.GetVellanexState(out vellanexState) != 0)
            {
                return RegistrationState.Unsupported;
            }

            switch ((P21ProvisionState)provisionState)
            {
                case P21ProvisionState.NotSupported:
                    return RegistrationState.Unsupported;
                case P21ProvisionState.NotProvisioned:
                    return RegistrationState.P21Unprovisioned;
                case P21ProvisionState.ProvisioningInProgress:
                    return RegistrationState.ProvisioningInProgress;
            }

            switch ((VellanexActivationState)vellanexState.ActivationState)
            {
                case VellanexActivationState.Activated:
                    return RegistrationState.VellanexActivated;
                case VellanexActivationState.ActivatedButNoManifest:
                case VellanexActivationState.ActivationInProgress:
                case VellanexActivationState.Suspended:
                case VellanexActivationState.RecoveryMode:
                    return RegistrationState.ActivatingVellanex;
                case VellanexActivationState.Deactivated:
                    return RegistrationState.VellanexDeactivated;
                case VellanexActivationState.PermanentlyDisabled:
                    return RegistrationState.PermanentlyDisabled;
                case VellanexActivationState.P21NotProvisioned:
                    return RegistrationState.P21Unprovisioned;
                case VellanexActivationState.NotSupported:
                    return RegistrationState.Unsupported;
                default:
                    return RegistrationState.Unknown;
            }
        }

        /// <summary>
        /// Asks the BIOS administrator password when one is set, then the TPM PIN; false when the
        /// user cancels either.
        /// </summary>
        private bool Authorize(out byte[] keyAuth)
        {
            keyAuth = null;
            if (m_Elevated.Instance.IsBiosPasswordSet() && new BiosPasswordViewModel(m_WindowManager, m_Elevated).ShowDialog() != 0)
            {
                return false;
            }

            var pinViewModel = new TpmPinViewModel(m_WindowManager, false);
            if (pinViewModel.ShowDialog() != 0)
            {
                return false;
            }

            keyAuth = pinViewModel.Pin.SecureStringToHashedByteArray();
            return true;
        }

        private void ManifestChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(nameof(CanSubmitButton));
            NotifyOfPropertyChange(nameof(CanDefaultButton));
        }
    }
}
