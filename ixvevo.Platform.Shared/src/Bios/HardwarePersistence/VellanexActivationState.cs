/*
 * Gives the VELLANEX activation states as uint codes; 0 through 7 run consecutively, while
 * NotSupported stands apart at 0xFFFF.
 */
namespace ixvevo.Platform.Shared.Bios.HardwarePersistence
{
    public enum VellanexActivationState : uint
    {
        Deactivated           = 0x00,
        Activated             = 0x01,
        PermanentlyDisabled   = 0x02,
        Suspended             = 0x03,
        ActivatedButNoManifest = 0x04,
        P21NotProvisioned     = 0x05,
        ActivationInProgress  = 0x06,
        RecoveryMode          = 0x07,
        NotSupported          = 0xFFFF
    }
}
