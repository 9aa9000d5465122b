/*
 * The TPM codes line up with SystemReturnCode: adding TpmReturnCodeOffset 0x10000 to InvalidPin 7
 * gives TpmInvalidPin 0x10007.
 */
namespace ixvevo.Platform.Shared.Tpm
{
    public enum TpmReturnCode : uint
    {
        Success             = 0,
        TpmLockout          = 1,
        TpmIntegrity        = 2,
        WmiFailed           = 3,
        PcrExtendFailed     = 4,
        PcrWrongIndex       = 5,
        Failure             = 6,
        InvalidPin          = 7,
        KeyNotFound         = 8,
        InvalidContext      = 9,
    }
}
