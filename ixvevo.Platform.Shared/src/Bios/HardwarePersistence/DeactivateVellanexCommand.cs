using System.Runtime.InteropServices;

// StyleCop does not know what marshalling is.
// Because of marshalling these structures and fields are not unused.

namespace ixvevo.Platform.Shared.Bios.HardwarePersistence
{
    /// <summary>
    /// Pack = 1 keeps the bytes contiguous: 2 + 4 = 6 bytes, with no padding after the ushort.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeactivateVellanexCommand
    {
        /// <summary>
        /// Holds a VellanexCommandWmiKind value; its ushort type matches the enum's underlying type.
        /// </summary>
        public ushort VellanexCommandWmiKind;
        public int TimeStamp;
    }
}
