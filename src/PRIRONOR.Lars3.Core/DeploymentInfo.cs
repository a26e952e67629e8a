using System.IO;

namespace PRIRONOR.Lars3.Core
{
    // Provides all relevant directory paths for deployment.
    public class DeploymentInfo
    {
        // Get Installation Base Path
        #region InstallationBasePath { get; }
        private string InstallationBasePath { get; }

        #endregion

        // Get path to .../PRIRONOR.Lars3/Extension
        #region ExtensionPath
        private string ExtensionPath
        {
            // Paths are built by plain concatenation, so the installation base path must already
            // end with a directory separator or the segments run together.
            get { return InstallationBasePath + "Extension" + Path.DirectorySeparatorChar; }
        }

        #endregion

        // Get path to .../PRIRONOR.Lars3/Extension/Device
        public string DeviceClassPath
        {
            get { return ExtensionPath + "Device" + Path.DirectorySeparatorChar; }
        }

        // Get path to .../PRIRONOR.Lars3/Extension/Shared
        public string SharedPath
        {
            get { return ExtensionPath + "Shared" + Path.DirectorySeparatorChar; }
        }

        // Get path to .../PRIRONOR.Lars3/Extension/Connector
        public string ConnectorPath
        {
            get { return ExtensionPath + "Connector" + Path.DirectorySeparatorChar; }
        }

        // Returns path to .../PRIRONOR.Lars3/Tools directory.
        public string ToolsPath
        {
            get { return InstallationBasePath + "Tools" + Path.DirectorySeparatorChar; }
        }

        // Constructor, for injecting DeploymentInfo into constructor of default implementation of IDeploymentInfo.
        public DeploymentInfo(string installationBasePath)
        {
            // Stored as given with no null check; a null base path yields paths such as
            // "Extension\Device\" relative to the working directory.
            InstallationBasePath = installationBasePath;
        }
    }
}
