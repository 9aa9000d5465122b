/*
 * Exposes CPR and P21 BIOS operations over COM as the concrete object behind IWmiElevatedObject.
 * Each method logs the call and forwards it to SystemInterface or to the scheduling and
 * persistence helpers. It returns the SystemReturnCode as a uint, or a bool. Several reads first
 * fetch the BIOS CPR state through GetCprState and turn a failed read into false or into the
 * returned error code. Activation builds its flags from fixed defaults, while deactivation starts
 * from the flags currently in the BIOS state. The custom image password is kept in
 * CustomInformationPersistence: it is stored on provisioning and cleared on deprovisioning.
 */
using DigitalPersona.HPPT;
using ixvevo.Platform.Shared;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Bios.PlatformRecovery;
using ixvevo.OBVIZA.CPR.Components;
using ixvevo.OBVIZA.CPR.Helper;
using ixvevo.OBVIZA.CPR.Logging;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace ixvevo.OBVIZA.CPR
{
    /// <summary>
    /// The Guid attribute fixes the COM class identity, so COM callers that refer to this class by
    /// that identifier depend on it staying the same.
    /// </summary>
    [ComVisible(true)]
    [Guid("48f2a6db-9bae-430a-86c3-881e088bcbb4")]
    public sealed class WmiElevatedObject : ElevationMonikerBase, IWmiElevatedObject
    {
        public WmiElevatedObject()
        {
            // This only switches emulation on and never switches it off. Reboot reads the same
            // SystemInterface flag later.
            if (AppSettings.Emulation)
            {
                SystemInterface.EmulationEnabled = true;
            }
        }

        public uint IsRemotelyManaged()
        {
            P21State p21State;
            // The P21 state read here goes straight into IsRemotelyManaged, and the result is
            // converted to uint for the COM interface.
            SystemInterface.GetP21State(out p21State);

            return (uint)SystemInterface.IsRemotelyManaged(p21State);
        }

        public uint GetP21State(out uint provisionState)
        {
            HpLogger.Log.Information("Get P21 State");

            SystemReturnCode ret;
            P21State p21State;

            ret = SystemInterface.GetP21State(out p21State);
            if (ret == SystemReturnCode.Success)
                HpLogger.Log.Verbose($"Get P21 State: {ret} | Value={p21State.ProvisionState}");
            else
                HpLogger.Log.Error($"Get P21 State: {ret}");

            // provisionState is copied whether or not the read succeeded, so callers should check
            // the returned code before trusting it.
            provisionState = (uint)p21State.ProvisionState;
            return (uint)ret;
        }

        public uint ProvisionP21(byte[] keyAuth, string password)
        {
            HpLogger.Log.Information("Provision P21");

            // Provisioning takes two steps in order: the KEK certificate, then the signing key. If
            // the certificate step fails, it returns that code at once and never updates the key.
            var ret = SystemInterface.ProvisionKekCertificate(keyAuth, password);
            if (ret == SystemReturnCode.Success)
                HpLogger.Log.Verbose($"Provision P21 - Kek Certificate: {ret}");
            else
            {
                HpLogger.Log.Error($"Provision P21 - Kek Certificate: {ret}");
                return (uint)ret;
            }

            ret = SystemInterface.UpdateSignKey(keyAuth);
            if (ret == SystemReturnCode.Success)
                HpLogger.Log.Verbose($"Provision P21 - Sign Key: {ret}");
            else
                HpLogger.Log.Error($"Provision P21 - Sign Key: {ret}");

            // On success of the certificate step, the result is the sign key update's code.
            return (uint)ret;
        }

        /// <summary>
        /// Shared by the state-based reads below. It logs success or failure itself, so callers
        /// only need to check the code.
        /// </summary>
        static SystemReturnCode GetCprState(out BiosCprState cprState)
        {
            HpLogger.Log.Information("Get CPR State");

            var ret = SystemInterface.GetBiosCprState(out cprState);
            if (ret == SystemReturnCode.Success)
                HpLogger.Log.Verbose($"Get CPR State: {ret}");
            else
                HpLogger.Log.Error($"Get CPR State: {ret}");

            return ret;
        }

        public uint GetCprActivated(out bool isActivated)
        {
            HpLogger.Log.Information("Get CPR Activated");

            // Preset so the out value is defined when the state read fails. In that case the state
            // read's error code is returned and isActivated stays false.
            isActivated = false;
            SystemReturnCode ret;
            BiosCprState cprState;

            // The CPR state is read only as a gate: if the BIOS state cannot be read, activation
            // is not queried.
            ret = GetCprState(out cprState);
            if (ret == SystemReturnCode.Success)
            {
                ret = SystemInterface.GetCprActivated(out isActivated);
                if (ret == SystemReturnCode.Success)
                    HpLogger.Log.Verbose($"Get CPR Activated: {ret} | IsActivated: {isActivated}");
                else
                    HpLogger.Log.Error($"Get CPR Activated: {ret}");
            }

            return (uint)ret;
        }

        public bool IsCustomOsImage()
        {
            HpLogger.Log.Information("Is Custom OS Image");

            var ret = false;
            BiosCprState cprState;

            if (GetCprState(out cprState) == SystemReturnCode.Success)
            {
                // A false result means either the flag is clear or the state could not be read.
                // The two cases look the same to callers.
                ret = cprState.Flags.HasFlag(CprProvisioningFlags.RestoreImageIsProvisioned);
            }
            HpLogger.Log.Verbose($"Get CPR State - Is Custom OS Image: {ret}");
            return ret;
        }

        public bool GetOsRecoveryIncludeDrivers()
        {
            HpLogger.Log.Information("Include Drivers");

            var ret = false;
            BiosCprState cprState;

            if (GetCprState(out cprState) == SystemReturnCode.Success)
            {
                // Returns false both when IncludeDrDvd is clear and when the state read fails.
                ret = cprState.RecoveryEnvironmentConfigFlags.HasFlag(RecoveryEnvironmentConfigurationFlags.IncludeDrDvd);
            }
            HpLogger.Log.Verbose($"Get CPR State - Include Drivers: {ret}");
            return ret;
        }

        public bool GetSecureEraseEnabled()
        {
            HpLogger.Log.Information("Secure Erase");

            var ret = false;
            BiosCprState cprState;

            if (GetCprState(out cprState) == SystemReturnCode.Success)
            {
                // Returns false both when EnableBiosSecureErase is clear and when the state read
                // fails.
                ret = cprState.BiosConfigFlags.HasFlag(BiosConfigurationFlags.EnableBiosSecureErase);
            }
            HpLogger.Log.Verbose($"Get CPR State - Secure Erase: {ret}");
            return ret;
        }

        public uint ActivateCpr(byte[] keyAuth)
        {
            // Passes null for both options, so the default flags below decide whether drivers are
            // included and whether secure erase is set.
            return InternalActivateCpr(keyAuth);
        }

        public uint ActivateCpr(byte[] keyAuth, bool includeDrivers, bool enableSecureErase)
        {
            return InternalActivateCpr(keyAuth, includeDrivers, enableSecureErase);
        }

        /// <summary>
        /// Null options mean "keep the default". True or false forces that one flag on or off.
        /// Current BIOS settings are not read, so any flag outside the defaults is not carried
        /// over.
        /// </summary>
        uint InternalActivateCpr(byte[] keyAuth, bool? includeDrivers = null, bool? enableSecureErase = null)
        {
            HpLogger.Log.Information("Activate CPR");

            // The default BIOS flag list does not include EnableBiosSecureErase, so the
            // one-argument ActivateCpr passes no secure erase request.
            var biosConfigFlags = BiosConfiguration.Enable(BiosConfigurationFlagDefaults(), BiosConfigurationFlags.EnableCpr);
            if (enableSecureErase != null)
            {
                if (enableSecureErase.Value)
                {
                    biosConfigFlags = BiosConfiguration.Enable(biosConfigFlags, BiosConfigurationFlags.EnableBiosSecureErase);
                }
                else
                {
                    biosConfigFlags = BiosConfiguration.Disable(biosConfigFlags, BiosConfigurationFlags.EnableBiosSecureErase);
                }
            }

            // Defaults include IncludeDrDvd and EnableRecoveryEnvironmentReporting. For example,
            // includeDrivers = false clears IncludeDrDvd and leaves only
            // EnableRecoveryEnvironmentReporting. Null keeps both.
            var recoveryEnvironmentConfigFlags = RecoveryEnvironmentConfigurationFlagDefaults();
            if (includeDrivers != null)
            {
                if (includeDrivers.Value)
                {
                    recoveryEnvironmentConfigFlags = recoveryEnvironmentConfigFlags | RecoveryEnvironmentConfigurationFlags.IncludeDrDvd;
                }
                else
                {
                    recoveryEnvironmentConfigFlags = recoveryEnvironmentConfigFlags & ~RecoveryEnvironmentConfigurationFlags.IncludeDrDvd;
                }
            }

            var ret = SystemInterface.ConfigureCpr(keyAuth, biosConfigFlags, recoveryEnvironmentConfigFlags);
            if (ret == SystemReturnCode.Success)
                HpLogger.Log.Verbose($"Activate CPR: {ret}");
            else
                HpLogger.Log.Error($"Activate CPR: {ret}");

            return (uint)ret;
        }

        public uint DeactivateCpr(byte[] keyAuth)
        {
            // Passes null for both options, so the BIOS's current secure erase and driver settings
            // are kept apart from clearing EnableCpr.
            return InternalDeactivateCpr(keyAuth);
        }

        public uint DeactivateCpr(byte[] keyAuth, bool includeDrivers, bool enableSecureErase)
        {
            return InternalDeactivateCpr(keyAuth, includeDrivers, enableSecureErase);
        }

        /// <summary>
        /// Unlike activation, this starts from the flags in the current BIOS CPR state, so only
        /// EnableCpr and any explicitly given option change.
        /// </summary>
        uint InternalDeactivateCpr(byte[] keyAuth, bool? includeDrivers = null, bool? enableSecureErase = null)
        {
            HpLogger.Log.Information("Deactivate CPR");

            SystemReturnCode ret;
            BiosCprState cprState;

            // If the state read fails, ConfigureCpr is never called and the state read's error
            // code is returned. That failure is logged both in GetCprState and below.
            ret = GetCprState(out cprState);
            if (ret == SystemReturnCode.Success)
            {
                var biosConfigFlags = BiosConfiguration.Disable(cprState.BiosConfigFlags, BiosConfigurationFlags.EnableCpr);
                if (enableSecureErase != null)
                {
                    if (enableSecureErase.Value)
                    {
                        biosConfigFlags = BiosConfiguration.Enable(biosConfigFlags, BiosConfigurationFlags.EnableBiosSecureErase);
                    }
                    else
                    {
                        biosConfigFlags = BiosConfiguration.Disable(biosConfigFlags, BiosConfigurationFlags.EnableBiosSecureErase);
                    }
                }

                var recoveryEnvironmentConfigFlags = cprState.RecoveryEnvironmentConfigFlags;
                if (includeDrivers != null)
                {
                    if (includeDrivers.Value)
                    {
                        recoveryEnvironmentConfigFlags = recoveryEnvironmentConfigFlags | RecoveryEnvironmentConfigurationFlags.IncludeDrDvd;
                    }
                    else
                    {
                        recoveryEnvironmentConfigFlags = recoveryEnvironmentConfigFlags & ~RecoveryEnvironmentConfigurationFlags.IncludeDrDvd;
                    }
                }

                ret = SystemInterface.ConfigureCpr(keyAuth, biosConfigFlags, recoveryEnvironmentConfigFlags);
            }

            if (ret == SystemReturnCode.Success)
                HpLogger.Log.Verbose($"Deactivate CPR: {ret}");
            else
                HpLogger.Log.Error($"Deactivate CPR: {ret}");

            return (uint)ret;
        }

        public uint ProvisionCustomOsImage(byte[] keyAuth, ushort infoVersion, byte[] keyModulus, string username, string password, string uri)
        {
            HpLogger.Log.Information("Provision Custom OS Image");

            // On success, the password is stored locally because GetCprCustomOsSettings later
            // returns it from that store rather than from SystemInterface.
            var ret = SystemInterface.ProvisionCprOsImage(keyAuth, infoVersion, keyModulus, username, password, uri);

            if (ret == SystemReturnCode.Success)
            {
                HpLogger.Log.Verbose($"Provision Custom OS Image: {ret}");
                CustomInformationPersistence.Set(password);
            }
            else
            {
                HpLogger.Log.Error($"Provision Custom OS Image: {ret}");
            }

            return (uint)ret;
        }

        public uint DeprovisionCustomOsImage(byte[] keyAuth, byte deprovisionConfig)
        {
            HpLogger.Log.Information("Deprovision Custom OS Image");

            // The byte is cast directly to CprProvisioningFlags, so its bits must match that
            // enum's values.
            var ret = SystemInterface.DeprovisionCpr(keyAuth, (CprProvisioningFlags)deprovisionConfig);

            if (ret == SystemReturnCode.Success)
            {
                HpLogger.Log.Verbose($"Deprovision Custom OS Image: {ret}");
                // Clears the stored password only after the BIOS deprovisioning succeeds. On
                // failure, the stored value is kept.
                CustomInformationPersistence.Clear();
            }
            else
            {
                HpLogger.Log.Error($"Deprovision Custom OS Image: {ret}");
            }
            return (uint)ret;
        }

        public uint GetCprCustomOsSettings(out string osRecoveryImageUrl, out string osRecoveryImageUsername, out string osRecoveryImagePassword, out ushort osRecoveryImageProvisioningVersion)
        {
            HpLogger.Log.Information("Get Custom OS Image Settings");

            var ret = SystemInterface.GetCprCustomOsSettings(out osRecoveryImageUrl, out osRecoveryImageUsername, out osRecoveryImageProvisioningVersion);
            // The password stays an empty string unless the settings read succeeds. Only then is
            // it loaded from local persistence.
            osRecoveryImagePassword = string.Empty;

            if (ret == SystemReturnCode.Success)
            {
                HpLogger.Log.Verbose($"Get Custom OS Image Settings: {ret}");
                osRecoveryImagePassword = CustomInformationPersistence.Get();
            }
            else
            {
                HpLogger.Log.Error($"Get Custom OS Image Settings: {ret}");
            }

            return (uint)ret;
        }

        public void Reboot()
        {
            HpLogger.Log.Information("Reboot");

            // Emulation is used if either the SystemInterface flag or the app setting is on.
            if (SystemInterface.EmulationEnabled
                || AppSettings.Emulation)
            {
                HpLogger.Log.Verbose($"Reboot - Emulator");
                SystemInterface.SimulateReboot();
            }
            else
            {
                HpLogger.Log.Verbose($"Reboot - OS Reboot");
                using (var proc = new Process())
                {
                    // shutdown.exe /r /t 5 asks Windows to restart after five seconds. No window
                    // or shell is used.
                    proc.StartInfo = new ProcessStartInfo("shutdown.exe", "/r /t 5")
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };
                    // Disposing the Process object only releases its handle. The started shutdown
                    // command keeps running.
                    proc.Start();
                }
            }
        }

        public bool IsBiosPasswordSet()
        {
            HpLogger.Log.Information("Is Bios Password Set");

            var ret = SystemInterface.IsBiosPasswordSet();
            HpLogger.Log.Verbose($"Is Bios Password Set: {ret}");
            return ret;
        }

        public uint ValidateBiosPassword(string password)
        {
            HpLogger.Log.Information("Validate Bios Password");

            var ret = SystemInterface.VerifyBiosPassword(password);
            HpLogger.Log.Verbose($"Validate Bios Password: {ret}");
            return (uint)ret;
        }

        public uint BiosPasswordTriesLeft
        {
            get
            {
                HpLogger.Log.Information("Bios Password Attempts");

                // Each read of this property queries SystemInterface again and logs it. Nothing is
                // cached.
                var ret = SystemInterface.BiosPasswordTriesLeft;
                HpLogger.Log.Verbose($"Bios Password Attempts: {ret}");
                return ret;
            }
        }

        public bool IsImageDownloadSupported()
        {
            HpLogger.Log.Information("Is Image Download Supported");
            // Parses the feature keys on each call and checks for that exact key. It returns false
            // when no keys are parsed.
            var ret = FeatureBytesReader.Get().ParseKeys().Any(fb => fb == "hW");
            HpLogger.Log.Verbose($"Is Image Download Supported: {ret}");
            return ret;
        }

        public bool IsImageDownloadScheduled(out double timeInHours, out DayOfWeek[] days)
        {
            HpLogger.Log.Information("Is Image Download Scheduled");
            var ret = ImageDownloadScheduler.IsScheduled(out var timeSpan, out days);
            // The schedule time is passed over the interface in hours. For example, a TimeSpan of
            // 1 h 30 min becomes 1.5. The value is converted even when ret is false.
            timeInHours = timeSpan.TotalHours;
            HpLogger.Log.Verbose($"Is Image Download Scheduled: {ret}");
            return ret;
        }

        public void CreateImageDownloadSchedule(double timeInHours, DayOfWeek[] days)
        {
            HpLogger.Log.Information("Create Image Download Schedule");
            // Converts hours back to a TimeSpan. For example, 2.25 becomes 2 h 15 min, matching
            // IsImageDownloadScheduled's conversion.
            ImageDownloadScheduler.CreateSchedule(TimeSpan.FromHours(timeInHours), days);
        }

        public void DeleteImageDownloadSchedule()
        {
            HpLogger.Log.Information("Delete Image Download Schedule");
            ImageDownloadScheduler.DeleteSchedule();
        }

        BiosConfigurationFlags BiosConfigurationFlagDefaults()
        {
            // The default list already contains EnableCpr, and it does not contain
            // EnableBiosSecureErase.
            return BiosConfigurationFlags.EnableCpr | BiosConfigurationFlags.SkipSecondaryBootOption | BiosConfigurationFlags.RestoreOnReboot | BiosConfigurationFlags.AttemptUsbCprIfNoOtherOptionSucceeds;
        }

        RecoveryEnvironmentConfigurationFlags RecoveryEnvironmentConfigurationFlagDefaults()
        {
            // The default list contains IncludeDrDvd, so activation without options includes
            // drivers.
            return RecoveryEnvironmentConfigurationFlags.IncludeDrDvd | RecoveryEnvironmentConfigurationFlags.EnableRecoveryEnvironmentReporting;
        }
    }
}
