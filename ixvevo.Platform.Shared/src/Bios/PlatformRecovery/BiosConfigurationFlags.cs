using System;

namespace ixvevo.Platform.Shared.Bios.PlatformRecovery
{
    /// <summary>
    /// The platform recovery settings the BIOS keeps; see <see cref="BiosConfiguration" />.
    /// </summary>
    [Flags]
    public enum BiosConfigurationFlags : uint
    {
        /// <summary>
        /// Each setting is one bit of a uint, so settings combine with bitwise OR. Values must stay
        /// distinct single bits.
        /// </summary>
        EnableCpr                              = 0x00000001,
        SkipSecondaryBootOption                = 0x00000002,
        RestoreOnReboot                        = 0x00000004,
        AttemptUsbCprIfNoOtherOptionSucceeds   = 0x00000008,
        EnableBiosSecureErase                  = 0x00000010,
        EnableNetworkBasedRecovery             = 0x00000020,
        EnableSecureStorageRecovery            = 0x00000040,
        EnforceRollbackPrevention              = 0x00000080
    }
}
