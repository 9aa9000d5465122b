using System;

namespace ixvevo.Platform.Shared.Bios.PlatformRecovery
{
    [Flags]
    public enum RecoveryEnvironmentConfigurationFlags : uint
    {
        /// <summary>
        /// Only bit 0 is defined; all other bits are left clear.
        /// </summary>
        IncludeDrDvd = 0x00000001
    }
}
