namespace ixvevo.Platform.Shared.Bios.HardwarePersistence
{
    public enum VellanexCommandWmiKind : ushort
    {
        /// <summary>
        /// These values are written into DeactivateVellanexCommand.VellanexCommandWmiKind, so changing them
        /// changes the bytes sent to the BIOS.
        /// </summary>
        DeactivateVellanex               = 0,
        SuspendVellanexUntilNextReboot   = 1,
        SuspendUntilResumeCommand   = 2,

        /// <summary>
        /// The VELLANEX might already have been activated before and then suspended
        /// either temporarly to the next reboot or with a ResumeCommand.
        /// The VELLANEX is tries to activated itself on each boot if it was already activated at some point in the past.
        /// 
        /// If you want to reactivate VELLANEX use SendManifestInfo() and not this command.
        /// </summary>
        ResumeVellanex                   = 3,

        /// <summary>
        /// RebootNow is a kind like the others and is sent through the same command structure.
        /// </summary>
        RebootNow                   = 4
    }
}
