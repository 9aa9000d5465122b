using System;

namespace ixvevo.Platform.Shared.Bios.PlatformRecovery
{
    [Flags]
    public enum RecoveryEnvironmentConfigurationFlags : uint
    {
        /// <summary>
        /// Only bits 0 and 1 are defined; all other bits are left clear.
        /// </summary>
        IncludeDrDvd = 0x00000001,
        EnableRecoveryEnvironmentReporting = 0x00000002
    }
}
