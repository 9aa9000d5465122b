namespace ixvevo.Platform.Shared.Bios
{
    /// <summary>
    /// BIOS return codes are return as WMI return values.
    /// </summary>
    public enum BiosReturnCode : uint
    {
        Success                          = 0x00000000,
        /// <summary>
        /// Values are passed through unchanged from the WMI return value and mapped into
        /// SystemReturnCode by adding 0x20000.
        /// </summary>
        InvalidCommand                   = 0x00000003,
        InvalidCommandType               = 0x00000004,
        InvalidDataSize                  = 0x00000005,
        InvalidCommandParameter          = 0x00000006, 
        AuthenticationFailed             = 0x0000000B,  
        GenericFailure                   = 0x0000001C,  
        /// <summary>
        /// Codes from 0x1000 upward belong to P21 and VELLANEX; the low codes are generic command
        /// errors.
        /// </summary>
        P21NotProvisioned                = 0x00001000,
        P21AlreadyProvisioned            = 0x00001001,
        P21InUse                         = 0x00001002,
        VellanexAlreadyPreviouslyActivated    = 0x00001003,
        VellanexNotActivated                  = 0x00001004,
        SameManifestAlreadyInEC          = 0x00001005,
        VellanexTransportAlreadySet           = 0x00001006,
        CheckCurrentVellanexState             = 0x00001007,
        VELLANEXInternalFailure               = 0x00001111,  
        Exception                        = 0x0000FFFF
    }
}
