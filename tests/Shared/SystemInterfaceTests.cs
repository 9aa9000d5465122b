using System;
using System.Linq;
using System.Security;
using ixvevo.Platform.Shared;
using ixvevo.Platform.Shared.Bios;
using ixvevo.Platform.Shared.Bios.HardwarePersistence;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Bios.PlatformRecovery;
using ixvevo.Platform.Shared.Helper;
using ixvevo.Platform.Shared.Tpm;
using Xunit;

namespace Security.Tests.Shared
{
    /// <summary>
    /// SystemInterface over the emulated firmware and TPM, over MockBiosWmiInterface, and with neither.
    /// </summary>
    public class SystemInterfaceTests : TestEnvironment, IDisposable
    {
        private static readonly byte[] s_KeyAuth = KeyAuth("1234");

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards. EmulationEnabled
        /// is static, so it is turned off here to keep one test's emulation from carrying into the
        /// next.
        /// </summary>
        public void Dispose()
        {
            SystemInterface.EmulationEnabled = false;
        }

        /// <summary>
        /// Hashes a PIN by way of a SecureString. Tests can then build a second, wrong key
        /// authorization the same way as the right one.
        /// </summary>
        private static byte[] KeyAuth(string pin)
        {
            var secure = new SecureString();
            foreach (var c in pin)
            {
                secure.AppendChar(c);
            }

            return secure.SecureStringToHashedByteArray();
        }

        /// <summary>
        /// Emulation on, BIOS password "secret", P21 provisioned as both plug-ins do it.
        /// </summary>
        private static void ProvisionP21()
        {
            SystemInterface.EmulationEnabled = true;
            // The password is set before provisioning because ProvisionKekCertificate is checked
            // against it.
            WmiBiosEmulatorSettings.BiosPassword = "secret";
            // This step alone leaves P21 in ProvisioningInProgress. Only UpdateSignKey makes it
            // Provisioned.
            Assert.Equal(SystemReturnCode.Success, SystemInterface.ProvisionKekCertificate(s_KeyAuth, "secret"));
            Assert.Equal(SystemReturnCode.Success, SystemInterface.UpdateSignKey(s_KeyAuth));
        }

        [Fact]
        public void EmulatedP21ProvisioningThenCprConfigureAndCustomImage()
        {
            SystemInterface.EmulationEnabled = true;
            P21State p21;
            Assert.Equal(SystemReturnCode.Success, SystemInterface.GetP21State(out p21));
            Assert.Equal(P21ProvisionState.NotProvisioned, p21.ProvisionState);
            WmiBiosEmulatorSettings.BiosPassword = "secret";
            Assert.Equal(SystemReturnCode.Success, SystemInterface.ProvisionKekCertificate(s_KeyAuth, "secret"));
            SystemInterface.GetP21State(out p21);
            Assert.Equal(P21ProvisionState.ProvisioningInProgress, p21.ProvisionState);
            // CPR needs P21 fully provisioned, so it is refused while provisioning is only in
            // progress.
            Assert.Equal(SystemReturnCode.BiosP21NotProvisioned,
                SystemInterface.ConfigureCpr(s_KeyAuth, BiosConfigurationFlags.EnableCpr, RecoveryEnvironmentConfigurationFlags.IncludeDrDvd));

            Assert.Equal(SystemReturnCode.Success, SystemInterface.UpdateSignKey(s_KeyAuth));
            SystemInterface.GetP21State(out p21);
            Assert.Equal(P21ProvisionState.Provisioned, p21.ProvisionState);
            Assert.Equal(ManagementState.LocallyManaged, SystemInterface.IsRemotelyManaged(p21));
            // Once Provisioned, a second KEK provisioning is refused rather than redone.
            Assert.Equal(SystemReturnCode.BiosP21AlreadyProvisioned, SystemInterface.ProvisionKekCertificate(s_KeyAuth, "secret"));

            var flags = BiosConfigurationFlags.EnableCpr | BiosConfigurationFlags.EnableBiosSecureErase;
            Assert.Equal(SystemReturnCode.Success, SystemInterface.ConfigureCpr(s_KeyAuth, flags, RecoveryEnvironmentConfigurationFlags.IncludeDrDvd));
            bool activated;
            Assert.Equal(SystemReturnCode.Success, SystemInterface.GetCprActivated(out activated));
            Assert.True(activated);

            Assert.Equal(SystemReturnCode.Success,
                SystemInterface.ProvisionCprOsImage(s_KeyAuth, 7, new byte[256], "user", "pass", "https://images.example/os.wim"));
            BiosCprState cpr;
            SystemInterface.GetBiosCprState(out cpr);
            Assert.Equal(flags, cpr.BiosConfigFlags);
            Assert.Equal(RecoveryEnvironmentConfigurationFlags.IncludeDrDvd, cpr.RecoveryEnvironmentConfigFlags);
            Assert.Equal(CprProvisioningFlags.RestoreImageIsProvisioned, cpr.Flags);
            // Each accepted CPR command carries the stored counter plus one. ConfigureCpr and
            // ProvisionCprOsImage leave it at 2, so the refused ConfigureCpr did not count.
            Assert.Equal(2u, cpr.OsRecoveryCounter);
            string url, username;
            ushort version;
            Assert.Equal(SystemReturnCode.Success, SystemInterface.GetCprCustomOsSettings(out url, out username, out version));
            Assert.Equal(new object[] { "https://images.example/os.wim", "user", (ushort)7 }, new object[] { url, username, version });

            // Deprovisioning the image clears its flag and URL but keeps the BIOS configuration
            // flags.
            Assert.Equal(SystemReturnCode.Success, SystemInterface.DeprovisionCpr(s_KeyAuth, CprProvisioningFlags.RestoreImageIsProvisioned));
            SystemInterface.GetBiosCprState(out cpr);
            Assert.Equal(CprProvisioningFlags.None, cpr.Flags);
            Assert.Equal(string.Empty, cpr.CustomImageUrl);
            Assert.Equal(flags, cpr.BiosConfigFlags);
        }

        [Fact]
        public void EmulatedVellanexProvisionManifestAndDeactivate()
        {
            SystemInterface.EmulationEnabled = true;
            BiosVellanexState state;
            SystemInterface.GetBiosVellanexState(out state);
            Assert.Equal(VellanexActivationState.P21NotProvisioned, state.ActivationState);

            ProvisionP21();
            SystemInterface.GetBiosVellanexState(out state);
            Assert.Equal(VellanexActivationState.Deactivated, state.ActivationState);
            Assert.False(SystemInterface.VellanexProvisionDefaultsChanged);

            Assert.Equal(SystemReturnCode.Success, SystemInterface.VellanexProvision(s_KeyAuth));
            SystemInterface.GetBiosVellanexState(out state);
            Assert.Equal(VellanexActivationState.ActivatedButNoManifest, state.ActivationState);
            Assert.Equal(BiosVellanexState.DefaultHeartbeatTimeout, state.VellanexHeartbeatTimeout);

            // Larger than one SendManifestData part and one GetManifest part.
            var manifest = Enumerable.Range(0, 5000).Select(i => (byte)(i % 251)).ToArray();
            // The bytes cycle 0..250, a period that does not match power-of-two part sizes. A part
            // stored at a shifted offset therefore fails the comparison below.
            Assert.Equal(SystemReturnCode.Success, SystemInterface.VellanexSendManifest(s_KeyAuth, manifest));
            SystemInterface.GetBiosVellanexState(out state);
            Assert.Equal(VellanexActivationState.Activated, state.ActivationState);
            Assert.Equal(5000u, state.ManifestSize);
            byte[] stored;
            Assert.Equal(SystemReturnCode.Success, SystemInterface.GetVellanexManifest(out stored));
            Assert.Equal(manifest, stored);
            // Resending identical content is reported as its own code, not as success.
            Assert.Equal(SystemReturnCode.BiosSameManifestAlreadyInEC, SystemInterface.VellanexSendManifest(s_KeyAuth, manifest));

            Assert.Equal(SystemReturnCode.Success, SystemInterface.DeactivateVellanex(s_KeyAuth));
            SystemInterface.GetBiosVellanexState(out state);
            Assert.Equal(VellanexActivationState.Deactivated, state.ActivationState);
            // After deactivation the manifest cannot be read and the out value is null.
            Assert.Equal(SystemReturnCode.BiosVellanexNotActivated, SystemInterface.GetVellanexManifest(out stored));
            Assert.Null(stored);
        }

        [Fact]
        public void WrongPinIsRefusedByTheTpm()
        {
            ProvisionP21();

            // The TPM rejects the PIN before anything reaches the firmware, so the state stays
            // Deactivated.
            Assert.Equal(SystemReturnCode.TpmInvalidPin, SystemInterface.VellanexProvision(KeyAuth("9999")));
            BiosVellanexState state;
            SystemInterface.GetBiosVellanexState(out state);
            Assert.Equal(VellanexActivationState.Deactivated, state.ActivationState);
        }

        [Fact]
        public void WrongBiosPasswordCountsDownToLockoutUntilReboot()
        {
            SystemInterface.EmulationEnabled = true;
            WmiBiosEmulatorSettings.BiosPassword = "secret";
            Assert.True(SystemInterface.IsBiosPasswordSet());

            // A failed KEK provisioning uses up a password try, the same as VerifyBiosPassword.
            // Three tries go 3, 2, 1, 0.
            Assert.Equal(SystemReturnCode.BiosAuthenticationFailed, SystemInterface.ProvisionKekCertificate(s_KeyAuth, "wrong"));
            Assert.Equal(2u, SystemInterface.BiosPasswordTriesLeft);
            Assert.Equal(SystemReturnCode.BiosAuthenticationFailed, SystemInterface.VerifyBiosPassword("wrong"));
            Assert.Equal(SystemReturnCode.BiosAuthenticationFailed, SystemInterface.VerifyBiosPassword("wrong"));
            Assert.Equal(0u, SystemInterface.BiosPasswordTriesLeft);
            // At zero tries even the right password fails until a reboot.
            Assert.Equal(SystemReturnCode.BiosAuthenticationFailed, SystemInterface.VerifyBiosPassword("secret"));

            SystemInterface.SimulateReboot();
            // A reboot restores the full three tries.
            Assert.Equal(3u, SystemInterface.BiosPasswordTriesLeft);
            Assert.Equal(SystemReturnCode.Success, SystemInterface.VerifyBiosPassword("secret"));
        }

        [Fact]
        public void MockBiosGetsSignedCommandAndErrorCodesAreMapped()
        {
            var tpm = new TpmEmulator();
            tpm.GenerateP21Keys(s_KeyAuth);
            var cprState = new byte[1024];
            // Byte 4 of the returned CPR state is read as the OS recovery counter. With 4 there,
            // the next command must carry 5.
            cprState[4] = 4;
            var mock = new MockBiosWmiInterface { DataOutOutput = cprState };
            // No emulation here: a TPM emulator holding P21 keys signs, and the mock stands in for
            // the firmware.
            SystemInterface.Tpm = tpm;
            SystemInterface.BiosWmiInterface = mock;

            Assert.Equal(SystemReturnCode.Success,
                SystemInterface.ConfigureCpr(s_KeyAuth, BiosConfigurationFlags.EnableCpr, RecoveryEnvironmentConfigurationFlags.IncludeDrDvd));
            var command = new ConfigureCprCommand
            {
                OsRecoveryCounter = 5,
                BiosConfig = BiosConfigurationFlags.EnableCpr,
                RecoveryEnvironmentConfig = RecoveryEnvironmentConfigurationFlags.IncludeDrDvd
            }.GetBytes();
            byte[] signature;
            tpm.SignWithP21SignKey(s_KeyAuth, command, out signature);
            Assert.Equal(BiosCommands.P21, mock.CmdInput);
            Assert.Equal((uint)CprCommandType.ConfigureCpr, mock.CmdTypeInput);
            Assert.Equal(268u, mock.SizeInInput);
            // The payload is the signature followed by the command. The comparison holds only
            // because signing the same command again gives the same bytes.
            Assert.Equal(signature.Concat(command), mock.DataInInput);

            // A firmware return code maps to its SystemReturnCode. On failure the out state reads
            // NotSupported.
            mock.ReturnCodeOutput = BiosReturnCode.P21InUse;
            P21State p21;
            Assert.Equal(SystemReturnCode.BiosP21InUse, SystemInterface.GetP21State(out p21));
            Assert.Equal(P21ProvisionState.NotSupported, p21.ProvisionState);
        }

        [Fact]
        public void WithoutEmulationTheSystemIsUnsupported()
        {
            SystemInterface.EmulationEnabled = false;
            // The emulator password is set to show that it is ignored while emulation is off.
            WmiBiosEmulatorSettings.BiosPassword = "secret";

            P21State p21;
            BiosVellanexState vellanex;
            Assert.NotEqual(SystemReturnCode.Success, SystemInterface.GetP21State(out p21));
            Assert.Equal(P21ProvisionState.NotSupported, p21.ProvisionState);
            Assert.NotEqual(SystemReturnCode.Success, SystemInterface.GetBiosVellanexState(out vellanex));
            Assert.Equal(VellanexActivationState.NotSupported, vellanex.ActivationState);
            Assert.NotEqual(SystemReturnCode.Success, SystemInterface.ProvisionKekCertificate(s_KeyAuth, "secret"));
            Assert.NotEqual(SystemReturnCode.Success, SystemInterface.VerifyBiosPassword("secret"));
            Assert.False(SystemInterface.IsBiosPasswordSet());
            // With no firmware to ask, no tries are reported.
            Assert.Equal(0u, SystemInterface.BiosPasswordTriesLeft);
        }
    }
}
