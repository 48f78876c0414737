namespace Hotfire
{
    public enum BuildPackageSizeMode
    {
        BigPackage,
        Minimal
    }

    /// <summary>
    /// The settings compiled into this build; Resources/playerSettingsInfo must carry the same
    /// version, or the game quits at start.
    /// </summary>
    public static class PlayerSettingsInfo
    {
        public const int bundleVersionCode = 1;
        public const string bundleVersion = "1.0.0";
        public const bool useAPKExpansionFiles = false;
        public const BuildPackageSizeMode packageSizeMode = BuildPackageSizeMode.BigPackage;
    }
}
