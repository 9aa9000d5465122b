using System;

namespace ixvevo.Platform.Shared.Bios.PlatformRecovery
{
    /// <summary>
    ///     Helper class for working with <see cref="BiosConfigurationFlags" />.
    /// </summary>
    /// <example>
    ///     // Usage
    ///     <code>
    ///           var config = BiosConfiguration.Defaults()
    ///                .Disable(BiosConfigurationFlags.EnableSecureStorageRecovery)
    ///                .Enable(BiosConfigurationFlags.EnableNetworkBasedRecovery);
    /// 
    ///           // Disable and Enable return a new flags object. This means they are fluent and can be chained as seen above.
    ///     </code>
    /// </example>
    public static class BiosConfiguration
    {
        /// <summary>
        ///     The default bios configuration flags. Represents the default settings for platform recovery.
        /// </summary>
        public static BiosConfigurationFlags Defaults()
        {
            // Defaults turn on network recovery, secure storage recovery and rollback prevention
            // together; any other flag starts cleared.
            return BiosConfigurationFlags.EnableNetworkBasedRecovery | BiosConfigurationFlags.EnableSecureStorageRecovery |
                   BiosConfigurationFlags.EnforceRollbackPrevention;
        }

        /// <summary>
        ///     Creates a <see cref="BiosConfigurationFlags" /> instance with any currently set flags, while also ADDING the
        ///     flags <b>toEnable</b>.
        /// </summary>
        /// <param name="flags"></param>
        /// <param name="toEnable">Flags that will be enabled in this configuration while staying set in this configuration.</param>
        /// <returns>A new instance of <see cref="BiosConfigurationFlags" />.</returns>
        public static BiosConfigurationFlags Enable(this BiosConfigurationFlags flags, BiosConfigurationFlags toEnable)
        {
            // Bitwise OR, so flags already set stay set and enabling a set flag again changes
            // nothing. The enum value is returned by value, so the caller's variable is untouched
            // and calls can be chained.
            return flags | toEnable;
        }

        /// <summary>
        ///     Creates a <see cref="BiosConfigurationFlags" /> instance with any currently set flags, while also REMOVING the
        ///     flags
        ///     <b>toDisable</b>.
        /// </summary>
        /// <param name="flags"></param>
        /// <param name="toDisable">Flags that will be disabled in this configuration while staying set in the current configuration.</param>
        /// <returns>A new instance of <see cref="BiosConfigurationFlags" />.</returns>
        public static BiosConfigurationFlags Disable(this BiosConfigurationFlags flags, BiosConfigurationFlags toDisable)
        {
            // Clears only the bits in toDisable and keeps all others; clearing a flag that is not
            // set changes nothing. For example, Defaults().Disable(EnableSecureStorageRecovery)
            // leaves network recovery and rollback prevention set.
            return flags & ~toDisable;
        }
    }
}
