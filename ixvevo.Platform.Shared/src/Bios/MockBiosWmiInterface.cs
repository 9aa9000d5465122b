/*
 * Test double for the BIOS WMI interface. ExecuteWmiMethod records each argument in the public
 * Input properties and answers with whatever a test set beforehand through the write-only Output
 * properties, so a test sets outputs, runs code through it, then inspects inputs.
 */
using ixvevo.Platform.Shared.Bios;

namespace ixvevo.Platform.Shared.Bios
{
    /// <summary>
    ///     The MockBiosWmiInterface class is used for testing platform recovery (i.e. mocking Bios commands)
    /// </summary>
    public class MockBiosWmiInterface : IBiosWmiInterface
    {
        public bool SupportedSystem { get; } = true;

        public BiosCommands CmdInput { get; private set; }

        public uint CmdTypeInput { get; private set; }

        public uint SizeInInput { get; private set; }

        public SizeOut SizeOutInput { get; private set; }

        public byte[] DataInInput { get; private set; }

        public BiosReturnCode ReturnCodeOutput { private get; set; }

        public byte[] DataOutOutput { private get; set; }

        public int HResultOutput { private get; set; }

        public int ExecuteWmiMethod(BiosCommands cmd, uint cmdType, uint sizeIn, SizeOut sizeOut, out BiosReturnCode returnCode, byte[] dataIn,
                                    out byte[] dataOut)
        {
            CmdInput = cmd;
            CmdTypeInput = cmdType;
            SizeInInput = sizeIn;
            SizeOutInput = sizeOut;
            // Stores the caller's array reference, so later changes to that array show through
            // DataInInput.
            DataInInput = dataIn;
            returnCode = ReturnCodeOutput;
            // Output stays null unless DataOutOutput was set; cloning keeps callers from altering
            // the configured bytes for later calls.
            dataOut = null;
            if (DataOutOutput != null)
            {
                dataOut = (byte[])DataOutOutput.Clone();
            }

            // Returns 0 when HResultOutput was never set.
            return HResultOutput;
        }
    }
}
