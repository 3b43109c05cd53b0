/*
 * Holds fixed build and version values as static fields. PBDllSuffix is a const, so its value is
 * compiled into any code that uses it, while the static readonly fields are read at run time.
 */
namespace Sybase.PowerBuilder
{
    internal class PBBuildDef
    {
        public static readonly string BuildInternalID = "6430";

        public static readonly int MajorVersion = 25;

        public static readonly int MinorRevision = 1;

        public static readonly int FixesRevision = 0;

        public static readonly string VersionName = "25.0.0";

        public static readonly string AssemblyVersionString = "25.0.0.0";

        public static readonly string PBPublicKeyToken = "ccdff9a8b4cf8bb6";

        public static readonly string PublicKeyToken = "ccdff9a8b4cf8bb6";

        public static readonly int LauncherMajorVersionID = 30;

        public const string PBDllSuffix = "";
    }
}
