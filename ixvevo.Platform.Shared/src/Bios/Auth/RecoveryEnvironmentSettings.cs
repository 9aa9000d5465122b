namespace ixvevo.Platform.Shared.Bios.Auth
{
    /// <summary>
    /// Same shape as CustomImageSettings. Values are fixed at construction and are not checked, so
    /// a null URL or username is kept as is.
    /// </summary>
    public sealed class RecoveryEnvironmentSettings
    {
        public string ImageUrl { get; }

        public string ImageUsername { get; }

        public ushort ImageVersion { get; }

        public RecoveryEnvironmentSettings(string imageUrl, string imageUsername, ushort imageVersion)
        {
            ImageUrl = imageUrl;
            ImageUsername = imageUsername;
            ImageVersion = imageVersion;
        }
    }
}
