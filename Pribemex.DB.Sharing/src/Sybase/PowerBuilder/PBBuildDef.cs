namespace Sybase.PowerBuilder
{
    internal class PBBuildDef
    {
        public static readonly string BuildInternalID = "6464";

        public static readonly int MajorVersion = 25;
        public static readonly int MinorRevision = 1;
        public static readonly int FixesRevision = 0;

        /// <summary>
        /// Static initializers run in textual order, so MajorVersion must stay declared above these
        /// lines; the minor and fix revisions do not enter these strings.
        /// </summary>
        public static readonly string VersionName = MajorVersion.ToString() + ".0.0";
        public static readonly string AssemblyVersionString = MajorVersion.ToString() + ".0.0.0";

        public const string PBDllSuffix = "";

        public static readonly string PBPublicKeyToken = "ccdff9a8b4cf8bb6";
        /// <summary>
        /// Copies PBPublicKeyToken, which therefore must be declared before this field.
        /// </summary>
        public static readonly string PublicKeyToken = PBPublicKeyToken;
        public static readonly int LauncherMajorVersionID = 30;

    }
}
