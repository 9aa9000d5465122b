using ixvevo.Platform.Shared.Bios.HardwarePersistence;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Bios.PlatformRecovery;

namespace ixvevo.Platform.Shared
{
    /// <summary>
    /// SKELETON (to be implemented): talks to the BIOS and the TPM for both plug-ins.
    /// </summary>
    public static class SystemInterface
    {
        public static bool EmulationEnabled { get; set; }

        public static void SimulateReboot() { }

        public static SystemReturnCode GetP21State(out P21State state) { state = new P21State(); return SystemReturnCode.BiosGenericFailure; }
        public static ManagementState IsRemotelyManaged(P21State state) { return ManagementState.RemotelyManagedWithoutLocalKeys; }
        public static SystemReturnCode ProvisionKekCertificate(byte[] keyAuth, string biosPassword) { return SystemReturnCode.BiosGenericFailure; }
        public static SystemReturnCode UpdateSignKey(byte[] keyAuth) { return SystemReturnCode.BiosGenericFailure; }

        public static SystemReturnCode GetBiosCprState(out BiosCprState state) { state = new BiosCprState(); return SystemReturnCode.BiosGenericFailure; }
        public static SystemReturnCode GetCprActivated(out bool isActivated) { isActivated = false; return SystemReturnCode.BiosGenericFailure; }
        public static SystemReturnCode ConfigureCpr(byte[] keyAuth, BiosConfigurationFlags biosConfig, RecoveryEnvironmentConfigurationFlags recoveryEnvironmentConfig) { return SystemReturnCode.BiosGenericFailure; }
        public static SystemReturnCode ProvisionCprOsImage(byte[] keyAuth, ushort infoVersion, byte[] keyModulus, string username, string password, string uri) { return SystemReturnCode.BiosGenericFailure; }
        public static SystemReturnCode DeprovisionCpr(byte[] keyAuth, CprProvisioningFlags deprovisionConfig) { return SystemReturnCode.BiosGenericFailure; }
        public static SystemReturnCode GetCprCustomOsSettings(out string url, out string username, out ushort version) { url = username = string.Empty; version = 0; return SystemReturnCode.BiosGenericFailure; }

        public static bool IsBiosPasswordSet() { return false; }
        public static SystemReturnCode VerifyBiosPassword(string password) { return SystemReturnCode.BiosGenericFailure; }
        public static uint BiosPasswordTriesLeft => 0;

        public static SystemReturnCode GetBiosVellanexState(out BiosVellanexState state) { state = new BiosVellanexState(); return SystemReturnCode.BiosGenericFailure; }
        public static bool VellanexProvisionDefaultsChanged => false;
        public static SystemReturnCode VellanexProvision(byte[] keyAuth) { return SystemReturnCode.BiosGenericFailure; }
        public static SystemReturnCode DeactivateVellanex(byte[] keyAuth) { return SystemReturnCode.BiosGenericFailure; }
        public static SystemReturnCode VellanexSendManifest(byte[] keyAuth, byte[] manifest) { return SystemReturnCode.BiosGenericFailure; }
        public static SystemReturnCode GetVellanexManifest(out byte[] manifest) { manifest = null; return SystemReturnCode.BiosGenericFailure; }
    }
}
