using System;

namespace ixvevo.Platform.Shared.Bios.P21
{
    [Flags]
    public enum P21StateCapabilities : uint
    {
        /// <summary>
        /// Capability bits can occur together, e.g. 0x3 means VELLANEX and platform recovery are both
        /// enabled.
        /// </summary>
        None = 0u,
        VellanexEnabled = 0x00000001,
        PlatformRecoveryEnabled = 0x00000002
    }

}
