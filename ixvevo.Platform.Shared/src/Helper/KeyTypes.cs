namespace ixvevo.Platform.Shared.Helper
{
    /// <summary>
    /// Enum to specify the key types.
    /// </summary>
    public enum KeyTypes
    {
        /// <summary>
        /// Sign key.
        /// </summary>
        Sign,

        /// <summary>
        /// Key-exchange key.
        /// </summary>
        Kek
    }
}
