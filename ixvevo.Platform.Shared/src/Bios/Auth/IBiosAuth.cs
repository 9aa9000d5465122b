namespace ixvevo.Platform.Shared.Bios.Auth
{
    /// <summary>
    /// Both the real BIOS and BiosAuthEmulator implement this, so callers must not depend on either
    /// one.
    /// </summary>
    public interface IBiosAuth
    {
        /// <summary>
        /// Asks the BIOS if a BIOS password is set.
        /// </summary>
        /// <returns>
        /// true wenn das Bios Passwort gesetzt ist.
        /// </returns>
        bool IsPasswordSet();

        /// <summary>
        /// Tests the given password with the user password and with the admin password.
        /// </summary>
        bool VerifyPassword(string password);
    }
}
