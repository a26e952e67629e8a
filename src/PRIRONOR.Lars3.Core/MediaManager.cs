using System.Diagnostics;
using System.IO;
using System.Linq;

namespace PRIRONOR.Lars3.Core
{
    /// <summary>
    /// Opens the documents (manuals, SOPs, release notes) a device family names. A document key is a
    /// parameter of the loaded device info whose value is the document's number; the document is the
    /// file of that number in the shared extension folder, and a value starting with "http" is a link.
    /// </summary>
    public class MediaManager : IMediaManager
    {
        private readonly ICore _core;
        private readonly DeploymentInfo _deploymentInfo;

        public MediaManager(ICore core, DeploymentInfo deploymentInfo)
        {
            _core = core;
            _deploymentInfo = deploymentInfo;
        }

        public bool IsDocumentAvailable(string documentKey)
        {
            return FindDocument(documentKey) != null;
        }

        public void OpenDocument(string name)
        {
            var path = FindDocument(name) ?? DocumentValue(name);
            if (path != null)
                OpenDocument(name, path);
        }

        public void OpenDocument(string name, string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        public bool IsLinkAvailable(string documentKey)
        {
            return DocumentValue(documentKey)?.StartsWith("http") == true;
        }

        private string DocumentValue(string documentKey)
        {
            string value = null;
            _core.Context?.DeviceInfo?.TryReadParameter(documentKey, ref value);
            return value;
        }

        private string FindDocument(string documentKey)
        {
            var number = DocumentValue(documentKey);
            if (string.IsNullOrEmpty(number) || !Directory.Exists(_deploymentInfo.SharedPath))
                return null;
            return Directory.GetFiles(_deploymentInfo.SharedPath, number + ".*").FirstOrDefault();
        }
    }
}
