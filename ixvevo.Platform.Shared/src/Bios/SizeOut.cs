namespace ixvevo.Platform.Shared.Bios
{
    /// <summary>
    /// The number of bytes to be received by the WMI call.
    /// I have divided these into a certain number of sizes. A few bytes are expected to more are not that easy to
    /// put into a function.
    /// </summary>
    public enum SizeOut : uint
    {
        /// <summary>
        /// Fixed reply sizes in bytes; SIZE_0 means no reply data is expected, and dataOut may then
        /// be null.
        /// </summary>
        SIZE_0 = 0,
        SIZE_4 = 4,
        SIZE_128 = 128,
        SIZE_1024 = 1024,
        SIZE_4096 = 4096
    }
}
