using System.Runtime.InteropServices;

// StyleCop does not know what marshalling is.
// Because of marshalling these structures and fields are not unused.

namespace ixvevo.Platform.Shared.Bios.HardwarePersistence
{
    /// <summary>
    /// Packed layout: 4 + 2 + 32 = 38 bytes; ManifestDataHash must be exactly 32 bytes when
    /// marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SendManifestInfoCommand
    {
        public uint VellanexManifestCounter;

        /// <summary>
        /// The manifest size is a 16-bit number to keep the size of the command structure reasonable.
        /// This should be more than enough for most cases.
        /// </summary>
        public ushort TotalManifestSize;

        /// <summary>
        /// Arrays shorter than 32 bytes will fail marshalling, so the hash must be a full 32-byte
        /// value.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] ManifestDataHash;
    }
}
