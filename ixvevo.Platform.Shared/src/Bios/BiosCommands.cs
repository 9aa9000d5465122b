/*
 * Lists the command codes passed as the cmd argument of IBiosWmiInterface.ExecuteWmiMethod.
 */
namespace ixvevo.Platform.Shared.Bios
{
    public enum BiosCommands
    {
        Read                    = 0x0001,
        Write                   = 0x0002,
        Ss3                     = 0x20006, // Secure Startup
        P21                     = 0x20010  // Platform 21
    }
}
