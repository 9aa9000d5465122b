namespace ixvevo.Platform.Shared.Bios.P21
{
    public enum ManagementState : uint
    {
        /// <summary>
        /// Values come from the P21 state; LocallyManaged is the only state with matching local
        /// keys.
        /// </summary>
        RemotelyManagedWithoutLocalKeys = 0x00,

        /// <summary>
        /// If the public modulus of the sign key does not match the TPM.
        /// </summary>
        RemotelyManagedPublicModulusDontMatch = 0x01,
        LocallyManaged = 0x02
    }
}
