namespace ixvevo.Platform.Shared.Bios.PlatformRecovery
{
    /// <summary>
    /// Platform recovery commands, sent under BiosCommands.P21 after the P21 (0x10..) types.
    /// </summary>
    public enum CprCommandType : uint
    {
        GetCprState     = 0x20,
        ConfigureCpr    = 0x21,
        ProvisionOsImage = 0x22,
        DeprovisionCpr  = 0x23
    }
}
