namespace ixvevo.Platform.Shared.Bios
{
    /// <summary>
    /// SupportedSystem reports whether this interface can be used on the current machine at all.
    /// </summary>
    public interface IBiosWmiInterface
    {
        bool SupportedSystem { get; }

        /// <summary>
        /// Communication with the Bios is mostly done by the uint[]. 
        /// 
        /// Commands are in the first element:    cmd
        /// Command type are in the second element: cmdType.
        /// 
        /// The data you want to send to the Bios need to be placed in the subsequent elements.
        /// 
        /// There is also a uint as result of the WMI call.
        /// </summary>
        /// <param name="sizeIn">How many uint elements need to be send.</param>
        /// <param name="sizeOut">How many uint elements need to be returned.</param>
        /// <param name="returnCode">
        /// WMI return code.
        /// </param>
        /// <param name="dataIn">
        /// Pass null or an empty array if you don't plan to sent any bytes.
        /// 
        /// It has to be at least as big as the number specified by sizeIn.
        /// </param>
        /// <param name="dataOut">
        /// dataOut is null if there was no data received.
        /// </param>
        int ExecuteWmiMethod(
            BiosCommands cmd, uint cmdType,
            uint sizeIn, 
            SizeOut sizeOut,
            out BiosReturnCode returnCode,
            byte[] dataIn,
            out byte[] dataOut);
    }
}
