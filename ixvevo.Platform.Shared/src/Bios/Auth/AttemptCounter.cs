using ixvevo.Platform.Shared.Helper;

namespace ixvevo.Platform.Shared.Bios.Auth
{
    /// <summary>
    /// The emulated firmware's count of BIOS password attempts left; a reboot restores it.
    /// </summary>
    public static class AttemptCounter
    {
        public static uint TriesLeft => WmiBiosEmulatorSettings.PasswordTriesLeft;

        public static void Decrement()
        {
            var triesLeft = TriesLeft;
            if (triesLeft > 0)
            {
                WmiBiosEmulatorSettings.PasswordTriesLeft = triesLeft - 1;
            }
        }

        public static void Reset()
        {
            WmiBiosEmulatorSettings.PasswordTriesLeft = WmiBiosEmulatorSettings.AttemptCounterDefault;
        }
    }
}
