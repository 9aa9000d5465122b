using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.CPR.Components;
using ixvevo.OBVIZA.CPR.Helper;
using ixvevo.OBVIZA.CPR.Helper.Rsa;
using ixvevo.OBVIZA.CPR.Logging;
using ixvevo.OBVIZA.CPR.Properties;
using ixvevo.OBVIZA.CPR.Wizard;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Bios.PlatformRecovery;
using ixvevo.Platform.Shared.Helper;
using System;
using System.IO;
using System.Text;

namespace ixvevo.OBVIZA.CPR.Console
{
    /// <summary>
    /// The page that the tile and the side menu open: shows the platform recovery state read through
    /// the elevated object and changes it on the user's actions. A remotely managed system is shown,
    /// not changed.
    /// </summary>
    [Extension("CPR.Console", "F9F00C3B-9593-4674-A63B-5B60C3B92F68")]
    public sealed class CprControlViewModel : Screen, IExtension
    {
        private readonly IWindowManager m_WindowManager;
        private readonly IRequestElevation<IWmiElevatedObject> m_RequestElevation;
        /// <summary>
        /// Null until elevation succeeds; a declined request is asked again on the next activation.
        /// </summary>
        private IElevated<IWmiElevatedObject> m_ElevatedObject;

        public CprControlViewModel(IWindowManager windowManager, IRequestElevation<IWmiElevatedObject> requestElevation)
        {
            m_WindowManager = windowManager;
            m_RequestElevation = requestElevation;
        }

        public override string DisplayName => Strings.AppName;

        #region - Properties -
        public RegistrationState State { get; private set; }

        public bool IsP21Provisioned { get; private set; }

        public bool IsRemotelyManaged { get; private set; }

        /// <summary>
        /// Read from the firmware, and the choice that activation and deactivation pass on.
        /// </summary>
        public bool IncludeDrivers { get; set; }

        /// <summary>
        /// Read from the firmware, and the choice that activation and deactivation pass on.
        /// </summary>
        public bool SecureErase { get; set; }

        public bool IsCustomOsImage { get; private set; }

        public string CustomImageUrl { get; set; } = string.Empty;

        public string CustomImageUsername { get; set; } = string.Empty;

        public string CustomImagePassword { get; set; } = string.Empty;

        public ushort CustomImageVersion { get; set; }

        public bool IsImageDownloadSupported { get; private set; }

        public bool IsImageDownloadScheduled { get; private set; }

        /// <summary>
        /// Time of day in hours, for example 2.5 for 02:30.
        /// </summary>
        public double ScheduleTime { get; set; }

        public DayOfWeek[] ScheduleDays { get; set; } = new DayOfWeek[0];
        #endregion

        protected override void OnActivate()
        {
            HpLogger.Log.TraceIn();
            base.OnActivate();

            if (m_ElevatedObject == null)
            {
                var elevation = m_RequestElevation.Request();
                m_ElevatedObject = elevation.Result == ElevationResult.Success ? elevation.Instance : null;
            }

            if (m_ElevatedObject == null)
            {
                State = RegistrationState.ElevationRequired;
                NotifyOfPropertyChange(string.Empty);
            }
            else
            {
                ReadState();
            }

            HpLogger.Log.TraceOut();
        }

        #region - Actions -
        public void ActivateCpr()
        {
            Change(keyAuth => m_ElevatedObject.Instance.ActivateCpr(keyAuth, IncludeDrivers, SecureErase));
        }

        public void DeactivateCpr()
        {
            Change(keyAuth => m_ElevatedObject.Instance.DeactivateCpr(keyAuth, IncludeDrivers, SecureErase));
        }

        /// <summary>
        /// Provisions the custom OS image with the public key in the file that AppSettings.CustomKeyPath
        /// names.
        /// </summary>
        public void ProvisionCustomImage()
        {
            byte[] modulus = null;
            try
            {
                modulus = ReadKeyModulus(AppSettings.CustomKeyPath);
            }
            catch (Exception ex)
            {
                HpLogger.Log.Exception(ex, "Custom key file");
            }

            if (modulus == null)
            {
                HpLogger.Log.Error($"No public key in the custom key file: {AppSettings.CustomKeyPath}");
                return;
            }

            Change(keyAuth => m_ElevatedObject.Instance.ProvisionCustomOsImage(keyAuth, CustomImageVersion, modulus, CustomImageUsername, CustomImagePassword, CustomImageUrl));
        }

        public void DeprovisionCustomImage()
        {
            Change(keyAuth => m_ElevatedObject.Instance.DeprovisionCustomOsImage(keyAuth, (byte)CprProvisioningFlags.RestoreImageIsProvisioned));
        }

        public void CreateSchedule()
        {
            if (IsImageDownloadSupported)
            {
                m_ElevatedObject.Instance.CreateImageDownloadSchedule(ScheduleTime, ScheduleDays);
                ReadState();
            }
        }

        public void DeleteSchedule()
        {
            if (IsImageDownloadSupported)
            {
                m_ElevatedObject.Instance.DeleteImageDownloadSchedule();
                ReadState();
            }
        }

        public void Reboot()
        {
            m_ElevatedObject?.Instance.Reboot();
        }
        #endregion

        #region - Private Methods -
        private void ReadState()
        {
            HpLogger.Log.TraceIn();
            var elevatedObject = m_ElevatedObject.Instance;

            uint provisionState;
            bool isActivated;
            if (elevatedObject.GetP21State(out provisionState) != 0
                || provisionState == (uint)P21ProvisionState.NotSupported
                || elevatedObject.GetCprActivated(out isActivated) != 0)
            {
                State = RegistrationState.Unsupported;
            }
            else
            {
                State = isActivated ? RegistrationState.CprActivated : RegistrationState.CprDeactivated;
                IsP21Provisioned = provisionState == (uint)P21ProvisionState.Provisioned;
                IsRemotelyManaged = IsP21Provisioned && elevatedObject.IsRemotelyManaged() != (uint)ManagementState.LocallyManaged;
                IncludeDrivers = elevatedObject.GetOsRecoveryIncludeDrivers();
                SecureErase = elevatedObject.GetSecureEraseEnabled();
                IsCustomOsImage = elevatedObject.IsCustomOsImage();

                string url, username, password;
                ushort version;
                if (elevatedObject.GetCprCustomOsSettings(out url, out username, out password, out version) == 0)
                {
                    CustomImageUrl = url;
                    CustomImageUsername = username;
                    CustomImagePassword = password;
                    CustomImageVersion = version;
                }

                IsImageDownloadSupported = elevatedObject.IsImageDownloadSupported();
                double time;
                DayOfWeek[] days;
                IsImageDownloadScheduled = elevatedObject.IsImageDownloadScheduled(out time, out days);
                ScheduleTime = time;
                ScheduleDays = days ?? new DayOfWeek[0];
            }

            HpLogger.Log.Verbose($"State: {State} | Remotely managed: {IsRemotelyManaged}");
            NotifyOfPropertyChange(string.Empty);
            HpLogger.Log.TraceOut();
        }

        /// <summary>
        /// Runs a change that the P21 keys sign, then reads the state again. keyAuth comes from the
        /// TPM PIN; P21 is provisioned first when it is not yet.
        /// </summary>
        private void Change(Func<byte[], uint> change)
        {
            if (m_ElevatedObject == null || IsRemotelyManaged || State == RegistrationState.Unsupported)
            {
                return;
            }

            var keyAuth = IsP21Provisioned ? AskPin(false) : ProvisionP21();
            if (keyAuth != null)
            {
                HpLogger.Log.Verbose($"Change: {change(keyAuth)}");
            }

            ReadState();
        }

        /// <summary>
        /// Asks the BIOS administrator password when one is set and a new PIN, then provisions P21.
        /// Null when the user cancels or provisioning fails.
        /// </summary>
        private byte[] ProvisionP21()
        {
            string password = string.Empty;
            if (m_ElevatedObject.Instance.IsBiosPasswordSet())
            {
                var biosPasswordViewModel = new BiosPasswordViewModel(m_WindowManager, m_ElevatedObject);
                if (biosPasswordViewModel.ShowDialog() != 0)
                {
                    return null;
                }

                password = biosPasswordViewModel.Password.ToActualString();
            }

            var keyAuth = AskPin(true);
            if (keyAuth == null || m_ElevatedObject.Instance.ProvisionP21(keyAuth, password) != 0)
            {
                return null;
            }

            return keyAuth;
        }

        private byte[] AskPin(bool create)
        {
            using (var pinViewModel = new TpmPinViewModel(m_WindowManager, create))
            {
                return pinViewModel.ShowDialog() == 0 ? ByteHelper.SecureStringToHashedByteArray(pinViewModel.Pin) : null;
            }
        }

        /// <summary>
        /// The reader is chosen by the file's content: a PEM certificate, a PKCS#1 or X.509 PEM public
        /// key, else a binary certificate. Null when the file is missing or holds no key.
        /// </summary>
        private static byte[] ReadKeyModulus(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            byte[] content = File.ReadAllBytes(path);
            string text = Encoding.ASCII.GetString(content);
            ixvevo.Platform.Shared.Rsa.IRsaKey key;
            if (text.Contains(PublicKeyFromCertPem.certHeader))
            {
                key = new PublicKeyFromCertPem(text);
            }
            else if (text.Contains(PublicKeyFromPKCS1Pem.keyHeader))
            {
                key = new PublicKeyFromPKCS1Pem(text);
            }
            else if (text.Contains(PublicKeyFromX509Pem.keyHeader))
            {
                key = new PublicKeyFromX509Pem(text);
            }
            else
            {
                key = new PublicKeyFromCertBin(content);
            }

            return key.modulus();
        }
        #endregion
    }
}
