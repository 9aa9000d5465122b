using System;
using System.Text;

namespace ixvevo.Platform.Shared.Bios.PlatformRecovery
{
    /// <summary>
    /// Parsed from a fixed blob of at least 1024 bytes: provisioning flags at 0, recovery counter at
    /// 4, BIOS flags at 8, recovery-environment flags at 12, custom image version at 16, custom image
    /// username (256 ASCII bytes, zero padded) at 18, custom image URL (512 bytes) at 274, reserved to
    /// the end.
    /// </summary>
    public class BiosCprState
    {
        public const int UsernameOffset = 18;
        public const int UsernameSize = 256;
        public const int UrlOffset = 274;
        public const int UrlSize = 512;

        public CprProvisioningFlags Flags { get; private set; }
        public uint OsRecoveryCounter { get; private set; }
        public BiosConfigurationFlags BiosConfigFlags { get; private set; }
        public RecoveryEnvironmentConfigurationFlags RecoveryEnvironmentConfigFlags { get; private set; }
        public ushort CustomImageVersion { get; private set; }
        public string CustomImageUsername { get; private set; } = string.Empty;
        public string CustomImageUrl { get; private set; } = string.Empty;

        /// <summary>
        /// No length check is made, so a blob shorter than 786 bytes throws while reading.
        /// </summary>
        public static BiosCprState FromBiosBlob(byte[] data)
        {
            var state = new BiosCprState();
            state.Flags = (CprProvisioningFlags)BitConverter.ToUInt32(data, 0);
            state.OsRecoveryCounter = BitConverter.ToUInt32(data, 4);
            state.BiosConfigFlags = (BiosConfigurationFlags)BitConverter.ToUInt32(data, 8);
            state.RecoveryEnvironmentConfigFlags = (RecoveryEnvironmentConfigurationFlags)BitConverter.ToUInt32(data, 12);
            state.CustomImageVersion = BitConverter.ToUInt16(data, 16);
            state.CustomImageUsername = ReadString(data, UsernameOffset, UsernameSize);
            state.CustomImageUrl = ReadString(data, UrlOffset, UrlSize);

            return state;
        }

        private static string ReadString(byte[] data, int offset, int size)
        {
            var length = Array.IndexOf(data, (byte)0, offset, size);
            return Encoding.ASCII.GetString(data, offset, (length < 0 ? offset + size : length) - offset);
        }
    }
}
