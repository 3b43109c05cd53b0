/*
 * Holds one driver's descriptive values in public fields that the constructor sets without
 * validation and callers can change afterwards.
 */
namespace Pribemex.DB.Proxy
{
    public class DriverInfo
    {
        public DriverInfo(int driverType, string driverName, string dataProviderName, string dataProviderVersion, string nugetPath, string driverPath)
        {
            DriverType = driverType;
            DriverName = driverName;
            DataProviderName = dataProviderName;
            DataProviderVersion = dataProviderVersion;
            // The constructor takes nugetPath before driverPath, so positional callers must keep
            // that order; driverPath goes into Path.
            Path = driverPath;
            NugetPath = nugetPath;
        }

        public int DriverType;

        public string DriverName;

        public string NugetPath;

        public string Path;

        public string DataProviderName;

        public string DataProviderVersion;
    }
}
