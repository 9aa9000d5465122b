using System.Runtime.InteropServices;

// StyleCop does not know what marshalling is.
// Because of marshalling these structures and fields are not unused.

namespace ixvevo.Platform.Shared.Bios.HardwarePersistence
{
    /// <summary>
    /// Packed layout: 4 + 4 + 4 + 2 + 1 + 4 = 19 bytes; the uint after Flags is unaligned on
    /// purpose.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ProvisionVellanexCommand
    {
        /// <summary>
        /// Sent with every provisioning command; its meaning and how it must change between calls
        /// are set by the firmware.
        /// </summary>
        public uint VellanexCommandCounter;

        /// <summary>
        /// First time the system heart beats. (in seconds)
        /// </summary>
        public uint VELLANEX1stHeartbeatTimeout;

        /// <summary>
        /// Regular heart beat timeout. (in seconds).
        /// </summary>
        public uint VELLANEXHeartbeatTimeout;

        /// <summary>
        /// How many times the system is restarted if it fails to heart beat.
        /// (set to zero to shutdown on the first hearat beat failure without retrying)
        /// </summary>
        public ushort VELLANEXRestartMax;

        /// <summary>
        /// See ProvisionVellanexCommandFlags.
        /// </summary>
        public byte Flags;

        /// <summary>
        /// How long the EC waits.
        /// </summary>
        public uint ForcedShutdownTimeout;
    }

}
