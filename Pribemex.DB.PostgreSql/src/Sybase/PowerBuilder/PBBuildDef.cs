/*
 * Holds fixed build and version identifiers for the Sybase.PowerBuilder namespace as static
 * members that other code reads.
 */
namespace Sybase.PowerBuilder;

/// <summary>
/// Every member except PBDllSuffix is static readonly, so readers get its value at run time instead
/// of having it compiled in as with a const.
/// </summary>
internal class PBBuildDef
{
	public static readonly string BuildInternalID = "6464";

	public static readonly int MajorVersion = 25;

	public static readonly int MinorRevision = 1;

	public static readonly int FixesRevision = 0;

	public static readonly string VersionName = "25.0.0";

	public static readonly string AssemblyVersionString = "25.0.0.0";

	public static readonly string PBPublicKeyToken = "ccdff9a8b4cf8bb6";

	public const string PBDllSuffix = "";

	public static readonly string PublicKeyToken = "ccdff9a8b4cf8bb6";

	public static readonly int LauncherMajorVersionID = 30;
}
