/*
 * Holds fixed build identifiers as constants and static read-only fields of one internal class; no
 * code here computes or changes them at run time.
 */
namespace Sybase.PowerBuilder
{
    internal class PBBuildDef
    {
        /// <summary>
        /// A const value is copied into each assembly that uses it when that assembly is compiled,
        /// while the static readonly fields below are read at run time.
        /// </summary>
        public const string PBDllSuffix = "";

        public static readonly string BuildInternalID = "6464";
        
        public static readonly int MajorVersion = 25;

        public static readonly int MinorRevision = 1;

        public static readonly int FixesRevision = 0;

        public static readonly string VersionName = "25.0.0";

        public static readonly string AssemblyVersionString = "25.0.0.0";
      
        public static readonly string PBPublicKeyToken = "ccdff9a8b4cf8bb6";

        public static readonly string PublicKeyToken = "ccdff9a8b4cf8bb6";

        public static readonly int LauncherMajorVersionID = 30;
    }
}
