/*
 * Lists the registration states the wizard can be in. Unknown has the value zero and is the
 * default.
 */
namespace ixvevo.OBVIZA.CPR.Wizard
{
    public enum RegistrationState
    {
        Unknown,
        ElevationRequired,
        Unsupported,
        PermanentlyDisabled,
        CprDeactivated,
        CprActivated
    };
}
