using ixvevo.OBVIZA.VELLANEX.Components;

namespace ixvevo.OBVIZA.VELLANEX.ViewModels
{
    /// <summary>
    /// Set through server communication
    /// </summary>
    public enum RegistrationState
    {
        /// <summary>
        /// Members after Unknown take consecutive values, so inserting or reordering members
        /// changes the numbers of every later state.
        /// </summary>
        Unknown = 0,        // unknown registration state
        ElevationRequired,  // the user doesn't have Windows admin rights
        Unsupported,        // (not unsupported and no Bios control action) -> not compliant (excluded hardware not in our install base)
        PermanentlyDisabled,// asserted mode -> not compliant (hardware locked down to run a management stack)
        P21Unprovisioned,   // (remote managed and not provisioned to NIAP3.0) -> NIAP 3.0 can't autoprovision (and don't want to)
        ProvisioningInProgress,
        VellanexDeactivated,     // user chosen mode -> not compliant (the user chose to not have VELLANEX active)
        ActivatingVellanex,      // user not active or vellanex in transition state
        VellanexActivated        // registration successful!!
    }
}
