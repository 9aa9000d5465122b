/*
 * Provisioning states of P21 as uint codes, with NotSupported at 0xFFFF.
 */
namespace ixvevo.Platform.Shared.Bios.P21
{
    public enum P21ProvisionState : uint
    {
        NotProvisioned        = 0x00,
        Provisioned           = 0x01,
        ProvisioningInProgress = 0x02,
        NotSupported          = 0xFFFF
    }
}
