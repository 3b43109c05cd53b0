namespace Sybase.PowerBuilder
{
    /// <summary>
    /// Build constants shared by the core assemblies.
    /// </summary>
    internal class PBBuildDef
    {
        /// <summary>
        /// The empty suffix means library names take no extra ending.
        /// </summary>
        public const string PBDllSuffix = "";

        // Assembly version of the core assemblies
        public static readonly string AssemblyVersionString = "25.0.0.0";

        // The internal build id for the release
        public static readonly string BuildInternalID = "6464";

        // Major revision
        public static readonly int MajorVersion = 25;

        // Minor revision; 1 for binary compatible
        public static readonly int MinorRevision = 1;

        // Fixes revision; 0 for first release
        public static readonly int FixesRevision = 0;

        // PowerBuilder .NET core product version name
        public static readonly string VersionName = "25.0.0";

        // Major revision for .NET launcher binaries is 30
        public static readonly int LauncherMajorVersionID = 30;

        // GAC Key for the PB core assemblies
        public static readonly string PBPublicKeyToken = "ccdff9a8b4cf8bb6";

        /// <summary>
        /// Holds the same token as PBPublicKeyToken; the two must be kept equal.
        /// </summary>
        public static readonly string PublicKeyToken = "ccdff9a8b4cf8bb6";
    }
}
