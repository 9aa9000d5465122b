namespace ixvevo.Platform.Shared
{
    /// <summary>
    /// All WMI result codes.
    /// NOTE: SCOM server also uses these result codes.
    /// </summary>
    public enum SystemReturnCode
    {
        /// <summary>
        /// Codes are grouped by source: TPM codes sit at 0x10000 plus the TpmReturnCode value, BIOS
        /// codes at 0x20000 plus the BiosReturnCode value.
        /// </summary>
        Success                          = 0x00000000,

        TpmReturnCodeOffset              = 0x00010000,
        /// <summary>
        /// Each TPM entry equals TpmReturnCodeOffset plus the matching TpmReturnCode, e.g.
        /// TpmKeyNotFound 0x10008 = 0x10000 + 8; keep both enums in step.
        /// </summary>
        TpmLockout                       = 0x00010001,
        TpmIntegrity                     = 0x00010002,
        TpmWmiFailed                     = 0x00010003,
        TpmPcrExtendFailed               = 0x00010004,
        TpmPcrWrongIndex                 = 0x00010005,
        TpmFailure                       = 0x00010006,
        TpmInvalidPin                    = 0x00010007,
        TpmKeyNotFound                   = 0x00010008,
        TpmInvalidContext                = 0x00010009,

        BiosReturnCodeOffset             = 0x00020000,
        /// <summary>
        /// Each BIOS entry equals BiosReturnCodeOffset plus the matching BiosReturnCode, e.g.
        /// BiosP21InUse 0x21002 = 0x20000 + 0x1002.
        /// </summary>
        BiosInvalidCommand               = 0x00020003,
        BiosInvalidCommandType           = 0x00020004,
        BiosInvalidDataSize              = 0x00020005,
        BiosInvalidCommandParameter      = 0x00020006,
        BiosAuthenticationFailed         = 0x0002000B,
        BiosGenericFailure               = 0x0002001C,
        BiosP21NotProvisioned            = 0x00021000,
        BiosP21AlreadyProvisioned        = 0x00021001,
        BiosP21InUse                     = 0x00021002,
        BiosVellanexAlreadyPreviouslyActivated= 0x00021003,
        BiosVellanexNotActivated              = 0x00021004,
        BiosSameManifestAlreadyInEC      = 0x00021005,
        BiosVellanexTransportAlreadySet       = 0x00021006,
        BiosCheckCurrentVellanexState         = 0x00021007,
        BiosVELLANEXInternalFailure           = 0x00021111,
        /// <summary>
        /// 0x2FFFF still fits inside the BIOS range, since BiosReturnCode.Exception is 0xFFFF;
        /// larger BIOS codes would collide with the next range.
        /// </summary>
        BiosException                    = 0x0002FFFF,

        /// <summary>
        /// Return when the manifest hash in the UEFI BIOS is not the same
        /// as the hash in the TPM NV.
        /// 
        /// NOTE: This are both private Bios and SCOM codes.
        /// NOTE: SCOM code was already here.
        /// </summary>
        IncorrectManifestHash            = 0x00030000
    }
}
