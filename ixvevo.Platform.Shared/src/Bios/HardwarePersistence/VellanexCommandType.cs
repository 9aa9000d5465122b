/*
 * Gives VELLANEX command types fixed uint codes; 0x02 and 0x05 have no member, so codes are not
 * consecutive.
 */
namespace ixvevo.Platform.Shared.Bios.HardwarePersistence
{
    public enum VellanexCommandType : uint
    {
        GetState     = 0x00,
        GetManifest  = 0x01,
        VellanexProvision = 0x03,
        VellanexCommand   = 0x04,
        SendHeartBeat= 0x06,
        SendManifestInfo  = 0x07,
        SendManifestData  = 0x08
    }
}
