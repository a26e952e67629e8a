/*
 * Creates FTP clients for the configured host, signing in with a fixed account that is set inside
 * CreateClient instead of taken from configuration.
 */
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Checkweigher
{
    public class FtpRemoteFileStore : IRemoteFileStore, IUniqueExtension
    {
        private readonly string _host;

        public FtpRemoteFileStore(string host)
        {
            _host = host;
        }

        public IRemoteFileStoreClient CreateClient()
        {
            const string user = "GAWEB";
            const string password = "";
            return new FtpRemoteFileStoreClient(_host, user, password);
        }
    }
}
