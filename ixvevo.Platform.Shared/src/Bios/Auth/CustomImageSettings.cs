namespace ixvevo.Platform.Shared.Bios.Auth
{
    /// <summary>
    /// Immutable after construction. The constructor does no validation, so null strings are
    /// accepted as given.
    /// </summary>
    public sealed class CustomImageSettings
    {
        public string ImageUrl { get; }

        public string ImageUsername { get; }

        public ushort ImageVersion { get; }

        public CustomImageSettings(string imageUrl, string imageUsername, ushort imageVersion)
        {
            ImageUrl = imageUrl;
            ImageUsername = imageUsername;
            ImageVersion = imageVersion;
        }
    }
}
