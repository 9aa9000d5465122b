using ixvevo.Platform.Shared.Helper;
using ixvevo.Platform.Shared.Logging;

namespace ixvevo.Platform.Shared.Bios.Auth
{
    /// <summary>
    /// This class emulates the SCOM server commands to handle the BIOS authentication.
    /// 
    /// When these classes are added to the code all commands from SCOM go to this class instead of going to the SCOM server or WMI.
    /// </summary>
    public sealed class BiosAuthEmulator : IBiosAuth
    {
        /// <summary>
        /// Reports a password as set whenever the emulator's stored password is non-empty; no BIOS
        /// or WMI call is made.
        /// </summary>
        public bool IsPasswordSet()
        {
            HpLogger.Log.TraceIn();
            var isSet = WmiBiosEmulatorSettings.BiosPassword != string.Empty;
            HpLogger.Log.TraceOut($"Return: {isSet}");
            return isSet;
        }

        public bool VerifyPassword(string password)
        {
            HpLogger.Log.TraceIn();
            var isValid = false;

            // Once the attempt counter reaches zero every password is rejected, even the correct
            // one, so the emulator mimics a lockout.
            if (AttemptCounter.TriesLeft > 0)
            {
                // Plain ordinal string comparison against the single stored password; user and
                // admin passwords are not distinguished here.
                isValid = WmiBiosEmulatorSettings.BiosPassword == password;
            }

            HpLogger.Log.TraceOut($"Return: {isValid}");
            return isValid;
        }
    }
}
