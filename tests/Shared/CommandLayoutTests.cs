using System;
using System.Linq;
using System.Runtime.InteropServices;
using ixvevo.Platform.Shared.Bios.Auth;
using ixvevo.Platform.Shared.Bios.HardwarePersistence;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Bios.PlatformRecovery;
using ixvevo.Platform.Shared.Helper;
using Xunit;

namespace Security.Tests.Shared
{
    /// <summary>
    /// The byte layouts the firmware and this code exchange, read and written both ways.
    /// </summary>
    public class CommandLayoutTests : TestEnvironment
    {
        private static byte[] Blob()
        {
            // Each byte is i × 7 mod 256, and 7 is odd, so any 256 consecutive bytes all differ
            // and a field read at a wrong offset fails.
            return Enumerable.Range(0, 1024).Select(i => (byte)(i * 7)).ToArray();
        }

        [Fact]
        public void P21StateIsReadAtItsOffsets()
        {
            var blob = Blob();
            // Byte 0 set to 1 gives Provisioned, and byte 4 set to 0x02 gives
            // PlatformRecoveryEnabled.
            blob[0] = 1;
            blob[4] = 0x02;
            var state = P21State.FromBiosBlob(blob);

            Assert.Equal(P21ProvisionState.Provisioned, state.ProvisionState);
            Assert.Equal(blob[1], state.MajorVersion);
            Assert.Equal(P21StateCapabilities.PlatformRecoveryEnabled, state.Capabilities);
            Assert.Equal(BitConverter.ToUInt32(blob, 8), state.P21Counter);
            // Sign covers bytes 40 to 295, KEK 296 to 551, and Reserved2 the remaining 472, ending
            // at 1024.
            Assert.Equal(blob.Skip(40).Take(256), state.P21Sign);
            Assert.Equal(blob.Skip(296).Take(256), state.P21Kek);
            Assert.Equal(blob.Skip(552).Take(472), state.Reserved2);
        }

        [Fact]
        public void VellanexStateIsReadAtItsOffsets()
        {
            var blob = Blob();
            // Byte 0 set to 4 gives ActivatedButNoManifest, and byte 4 set to 1 gives
            // GetManifestEncryptionSupported.
            blob[0] = 4;
            blob[4] = 0x01;
            var state = BiosVellanexState.FromBiosBlob(blob);

            Assert.Equal(VellanexActivationState.ActivatedButNoManifest, state.ActivationState);
            Assert.Equal((VellanexFlags)blob[3], state.Flags);
            Assert.Equal(VellanexStateCapabilities.GetManifestEncryptionSupported, state.Capabilities);
            Assert.Equal(blob.Skip(8).Take(32), state.ActivationNonce);
            Assert.Equal(BitConverter.ToUInt16(blob, 40), state.VellanexRestartMax);
            Assert.Equal(BitConverter.ToUInt32(blob, 56), state.VellanexHeartbeatTimeout);
            Assert.Equal(blob.Skip(92).Take(32), state.Sha256GetVellanexManifest);
            Assert.Equal(BitConverter.ToUInt32(blob, 140), state.ForcedShutdownTimeout);
            Assert.Equal(blob.Skip(144).Take(880), state.Reserved);
        }

        [Fact]
        public void ConfigureAndScheduleCommandsRoundTrip()
        {
            var configure = new ConfigureCprCommand
            {
                OsRecoveryCounter = 0x01020304,
                BiosConfig = BiosConfigurationFlags.EnableCpr | BiosConfigurationFlags.EnforceRollbackPrevention,
                RecoveryEnvironmentConfig = RecoveryEnvironmentConfigurationFlags.EnableRecoveryEnvironmentReporting
            };
            var configureBytes = configure.GetBytes();
            var configureRead = ConfigureCprCommand.FromBytes(configureBytes);

            Assert.Equal(12, configureBytes.Length);
            // Three little-endian 4-byte fields: the counter 0x01020304 is written 4, 3, 2, 1, and
            // the two BIOS flags together make 0x81.
            Assert.Equal(new byte[] { 4, 3, 2, 1, 0x81, 0, 0, 0, 2, 0, 0, 0 }, configureBytes);
            Assert.Equal(configure.BiosConfig, configureRead.BiosConfig);
            Assert.Equal(configure.RecoveryEnvironmentConfig, configureRead.RecoveryEnvironmentConfig);

            var schedule = new ScheduleCprCommand
            {
                OsRecoveryCounter = 9,
                ScheduledDays = CprScheduledDays.Monday | CprScheduledDays.Friday,
                ScheduledHour = 23,
                ScheduledMinute = 59,
                ScheduledWindowSize = 4
            };
            var scheduleBytes = schedule.GetBytes();
            var scheduleRead = ScheduleCprCommand.FromBytes(scheduleBytes);

            // A 4-byte counter, then one byte each for days, hour, minute and window; Monday |
            // Friday is 0x22.
            Assert.Equal(new byte[] { 9, 0, 0, 0, 0x22, 23, 59, 4 }, scheduleBytes);
            Assert.Equal(schedule.ScheduledDays, scheduleRead.ScheduledDays);
            Assert.Equal(schedule.ScheduledWindowSize, scheduleRead.ScheduledWindowSize);
        }

        [Fact]
        public void OsImageCommandRoundTripsWithLengthPrefixedStrings()
        {
            var command = new ProvisionCprOsImageCommand
            {
                OsRecoveryCounter = 5,
                InfoVersion = 2,
                Modulus = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray(),
                Username = "admin",
                Password = "secret12",
                Uri = "https://images.example/os.mft"
            };
            var bytes = command.GetBytes();
            var read = ProvisionCprOsImageCommand.FromBytes(bytes);

            // The fixed 262-byte prefix is followed by length-prefixed username and password, then
            // the URI, which has no prefix: 262 + 1 + 5 + 1 + 8 + 29 = 306.
            Assert.Equal(262 + 1 + 5 + 1 + 8 + command.Uri.Length, bytes.Length);
            Assert.Equal(5, bytes[262]);
            Assert.Equal(8, bytes[268]);
            Assert.Equal(command.Modulus, read.Modulus);
            Assert.Equal("admin", read.Username);
            Assert.Equal("secret12", read.Password);
            Assert.Equal(command.Uri, read.Uri);
            Assert.Equal((ushort)2, read.InfoVersion);
        }

        [Fact]
        public void RecoveryEnvironmentCommandRoundTripsAndAShortBufferIsRefused()
        {
            var command = new ProvisionCprRecoveryEnvironmentCommand
            {
                OsRecoveryCounter = 7,
                InfoVersion = 1,
                Username = "",
                Password = "pw",
                Uri = "https://re.example/re.mft"
            };
            var bytes = command.GetBytes();
            var read = ProvisionCprRecoveryEnvironmentCommand.FromBytes(bytes);

            Assert.Equal(7u, read.OsRecoveryCounter);
            Assert.Equal(string.Empty, read.Username);
            Assert.Equal("pw", read.Password);
            Assert.Equal(command.Uri, read.Uri);

            // A truncated buffer gives null rather than an exception.
            Assert.Null(ProvisionCprRecoveryEnvironmentCommand.FromBytes(bytes.Take(100).ToArray()));
        }

        [Fact]
        public void ManifestCommandAndPackedStructsHaveTheFirmwareSizes()
        {
            var command = new SendManifestCommand
            {
                VellanexCommandWmiKind = 3,
                TimeStamp = 0x11223344,
                Manifest = Enumerable.Repeat((byte)0xAB, 100).ToArray()
            };
            var bytes = command.GetBytes();

            // An 8-byte header (2-byte kind, 4-byte timestamp, 2-byte manifest length) plus the
            // 100 manifest bytes makes 108.
            Assert.Equal(108, bytes.Length);
            Assert.Equal(new byte[] { 3, 0, 0x44, 0x33, 0x22, 0x11, 100, 0 }, bytes.Take(8));
            // Without a manifest, GetBytes throws exactly Exception, which Assert.Throws requires.
            Assert.Throws<Exception>(() => new SendManifestCommand().GetBytes());

            // These packed sizes must match what the firmware expects, so padding or a field
            // change breaks the exchange.
            Assert.Equal(260, Marshal.SizeOf(typeof(UpdateDeprovisionP21PublicKeysCommand)));
            Assert.Equal(6, Marshal.SizeOf(typeof(DeactivateVellanexCommand)));
            Assert.Equal(19, Marshal.SizeOf(typeof(ProvisionVellanexCommand)));
            Assert.Equal(38, Marshal.SizeOf(typeof(SendManifestInfoCommand)));
        }

        [Fact]
        public void BiosConfigurationEnablesAndDisablesOnlyTheNamedFlags()
        {
            var flags = BiosConfiguration.Defaults()
                .Disable(BiosConfigurationFlags.EnableSecureStorageRecovery)
                .Enable(BiosConfigurationFlags.EnableCpr);

            Assert.Equal(BiosConfigurationFlags.EnableNetworkBasedRecovery | BiosConfigurationFlags.EnforceRollbackPrevention
                         | BiosConfigurationFlags.EnableCpr, flags);
            // Disabling a flag that is not set leaves the value unchanged.
            Assert.Equal(flags, flags.Disable(BiosConfigurationFlags.EnableBiosSecureErase));
        }

        [Fact]
        public void BiosAuthEmulatorRefusesAWrongPasswordAndEveryPasswordOnceTheTriesAreUsedUp()
        {
            var auth = new BiosAuthEmulator();
            Assert.False(auth.IsPasswordSet());

            WmiBiosEmulatorSettings.BiosPassword = "Admin1";
            Assert.True(auth.IsPasswordSet());
            Assert.True(auth.VerifyPassword("Admin1"));
            // Passwords compare case-sensitively.
            Assert.False(auth.VerifyPassword("admin1"));

            // Three decrements use up the tries, after which even the right password is refused.
            for (var i = 0; i < 3; i++)
            {
                AttemptCounter.Decrement();
            }

            Assert.Equal(0u, AttemptCounter.TriesLeft);
            Assert.False(auth.VerifyPassword("Admin1"));
        }
    }
}
