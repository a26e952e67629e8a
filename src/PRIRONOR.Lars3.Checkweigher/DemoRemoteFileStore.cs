/*
 * Hands out demo clients that read and write under the local folder given here instead of a device
 * file server.
 */
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Checkweigher
{
    public class DemoRemoteFileStore : IRemoteFileStore, IUniqueExtension
    {
        private readonly string _path;

        public DemoRemoteFileStore(string path)
        {
            _path = path;
        }

        public IRemoteFileStoreClient CreateClient()
        {
            return new DemoRemoteFileStoreClient(_path);
        }
    }
}
