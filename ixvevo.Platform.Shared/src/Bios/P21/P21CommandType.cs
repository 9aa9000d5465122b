/*
 * Command types start at 0x10; the two members after it follow as 0x11 and 0x12.
 */
namespace ixvevo.Platform.Shared.Bios.P21
{
    public enum P21CommandType : uint
    {
        GetP21State = 0x10,
        ProvisionKekCertificate,
        UpdateDeprovisionP21SignPublicKey
    }
}
