namespace ixvevo.Platform.Shared.Logging
{
    /// <summary>
    /// Mapping of our own event types onto the existing WMI event types.
    /// </summary>
    public enum Level : uint
    {
        /// <summary>
        /// Order matters: values 0..8 are implicit, so inserting a member renumbers every level
        /// after it.
        /// </summary>
        TraceIn         = 0,          //!< Mapping an Entering function to WMI Verbose type.
        TraceOut,                     //!< Mapping a  Leaving  function to WMI Verbose type.
        Verbose,                      //!< Mapping an Verbose type.
        Information,                  //!< Mapping an Information type.
        Warning,                      //!< Mapping an Warning type.
        Error,                        //!< Mapping an Error type.
        Diag,                         //!< Mapping an Diagnostic type.
        SuccessAudit,                 //!< Mapping an SuccessAudit type.
        FailureAudit,                 //!< Mapping an FailureAudit type.
        /// <summary>
        /// Never and Critical use fixed values, 99 and 100, above the sequential range so they do
        /// not move when levels are added.
        /// </summary>
        Never          = 99,          //!< Disable logging.
        /// <summary>
        /// Critical means the program is terminated, unlike the other levels, which only log.
        /// </summary>
        Critical       = 100          //!< Critical Error: Terminate program.       
    }
}
