using System;

namespace Sybase.PowerBuilder
{
    /// <summary>
    /// Holds fixed version and build values for the product. Changing a value here changes what
    /// every reader of these fields sees.
    /// </summary>
    class PBBuildDef
    {
        //***********************************
        // Version Information
        //***********************************
        public static readonly String BuildInternalID = "6464";
        // This is a unique build ID which will be applied on every build and will not be duplicated
        // on different builds.
        // Use this value to check if the currently running code is the latest build.

        public static readonly int MajorVersion = 25;
        // Major version. For PowerBuilder, this is 11 for PowerBuilder 11 and 12 for 12 etc.

        public static readonly int MinorRevision = 1;
        // Minor Revision, the value increases with the installer revision we used.

        public static readonly int FixesRevision = 0;
        // Fixes number

        public static readonly String VersionName = "25.0.0";
        // Use this for display PowerBuilder version
        // Need to be updated for every build!!!

        public static readonly String AssemblyVersionString = "25.0.0.0";

        /// <summary>
        /// As a const, this value is copied into any assembly that uses it, so those assemblies
        /// must be rebuilt after it changes.
        /// </summary>
        public const String PBDllSuffix = "";


        //----------------------------------
        // Special Use
        //----------------------------------

        public static readonly int LauncherMajorVersionID = MajorVersion + 5;
        /// <summary>
        /// Both token fields hold the same value, so they must be updated together.
        /// </summary>
        public static readonly String PBPublicKeyToken = "ccdff9a8b4cf8bb6";
        public static readonly String PublicKeyToken = "ccdff9a8b4cf8bb6";
    }
}
