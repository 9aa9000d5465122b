using System.Runtime.InteropServices;

// StyleCop does not know what marshalling is.
// Because of marshalling these structures and fields are not unused.

namespace ixvevo.Platform.Shared.Bios.P21
{
    /// <summary>
    /// Packed layout: 4 + 256 = 260 bytes; P21Sign must be exactly 256 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UpdateDeprovisionP21PublicKeysCommand
    {
        /// <summary>
        /// P21Sign must be a signature over this same value; changing one without the other makes
        /// the command fail verification.
        /// </summary>
        public int TimeStamp;

        /// <summary>
        /// The sign key must sign the same time stamp that was specified in the TimeStamp field above.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] P21Sign;
    }
}
