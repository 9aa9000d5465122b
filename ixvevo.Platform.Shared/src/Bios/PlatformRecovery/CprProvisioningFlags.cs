using System;

namespace ixvevo.Platform.Shared.Bios.PlatformRecovery
{
    /// <summary>
    /// What has been provisioned for platform recovery; a deprovision command names the parts to remove.
    /// </summary>
    [Flags]
    public enum CprProvisioningFlags : uint
    {
        None                      = 0x00000000,
        RestoreImageIsProvisioned = 0x00000001
    }
}
