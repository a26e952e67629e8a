/*
 * Picks a remote file store on first use and creates clients from it. Depending on the current
 * checkweigher connection, the store is either a local demo folder or FTP to the configured host.
 */
using System;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Checkweigher
{
    public interface IRemoteFileStore : IUniqueExtension
    {
        IRemoteFileStoreClient CreateClient();
    }

    public class RemoteFileStore : IRemoteFileStore
    {
        private IRemoteFileStore _implementation;
        private readonly ICore _core;

        public RemoteFileStore(ICore core)
        {
            _core = core;
        }

        /// <summary>
        /// Uses the given store directly, and the connection is never consulted.
        /// </summary>
        public RemoteFileStore(IRemoteFileStore implementation)
        {
            _implementation = implementation;
        }

        public IRemoteFileStoreClient CreateClient()
        {
            // The choice is made once and cached, so later changes to the connection settings do
            // not switch the store.
            if (_implementation == null)
            {
                var connection = (CheckweigherConnection)_core.Connection;
                if (connection != null && connection.Configuration.UseLocalDemo)
                {
                    _implementation = new DemoRemoteFileStore(connection.Configuration.LocalFilePath);
                }
                else if (connection != null)
                {
                    _implementation = new FtpRemoteFileStore(connection.Configuration.Host);
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }

            return _implementation.CreateClient();
        }
    }
}
