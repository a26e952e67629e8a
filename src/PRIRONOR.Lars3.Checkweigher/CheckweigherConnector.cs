/*
 * Opens a checkweigher connection for the current user. FindDeviceAsync connects and asks the
 * device to prepare its device-info file. It downloads that file from a local demo folder or over
 * FTP, depending on the shared LanConfiguration, and parses it into the connection's DeviceData
 * and DeviceIdentification. It then logs in with an access level derived from the user's skills.
 * Any failure along the way disposes the half-built connection and rethrows the original
 * exception.
 */
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Checkweigher
{
    /// <summary>
    /// Checkweigher connector
    /// </summary>
    public class CheckweigherConnector : IConnector
    {
        /// <summary>
        /// Supplies the signed-in session user, whose display name and skills are used for the
        /// login.
        /// </summary>
        private readonly ICore _core;
        public CheckweigherConnector(ICore core)
        {
            _core = core;
        }

        /// <summary>
        /// Gets the configuration
        /// </summary>
        /// <returns>LAN configuration</returns>
        public IConfiguration Configuration => _configuration;

        /// <summary>
        /// One instance is shared by every connection this connector creates and is exposed through
        /// Configuration. Edits made on the connect screen therefore apply to the next
        /// FindDeviceAsync.
        /// </summary>
        private readonly LanConfiguration _configuration = new LanConfiguration();

        /// <inheritdoc />
        public string Name => Properties.CheckweigherConnectorText.ConnectToCheckweigher;

        /// <inheritdoc />
        public string Description => Properties.CheckweigherConnectorText.ConnectToCheckweigher;

        /// <inheritdoc />
        public bool RequiresConfiguration => true;

        /// <inheritdoc />
        public bool RequiresCommunicationForEnumeration => false;


        /// <inheritdoc />
        public async Task<IConnection> FindDeviceAsync(CancellationToken cancellationToken, IEnumerable<IDeviceInfo> deviceInfos)
        {
            var connection = new CheckweigherConnection(_configuration);
            try{
                connection.Connect(cancellationToken);
                var deviceDataFile = await connection.PrepareDeviceDataFileAsync(cancellationToken);
                // The demo flag decides where the file comes from: the local folder treats the
                // device path as relative to LocalFilePath, while FTP uses the configured host.
                if (_configuration.UseLocalDemo)
                {
                    using (var client = new DemoRemoteFileStore(_configuration.LocalFilePath).CreateClient())
                    {
                        await DownloadDeviceDataFile(connection, client, deviceDataFile, cancellationToken);
                    }
                }
                else
                {
                    using (var client = new FtpRemoteFileStore(_configuration.Host).CreateClient())
                    {
                        await DownloadDeviceDataFile(connection, client, deviceDataFile, cancellationToken);
                    }
                }

                var user = _core.Session.User;

                // If the user has none of the recognised skill codes, this throws. The exception
                // lands in the catch block, which disposes the connection.
                var accessLevel = Checkweigher.AccessLevelHelper.AccessLevelForDsmSkills(user.Skills.ToArray());
                await connection.LoginAsync(user.DisplayName, accessLevel, cancellationToken);
            }
            catch
            {
                // "throw;" rethrows the original exception with its stack trace after the
                // connection has been released.
                connection.Dispose();
                throw;
            }
            return connection;
        }

        private async Task DownloadDeviceDataFile(CheckweigherConnection connection, IRemoteFileStoreClient client, string deviceDataFile, CancellationToken cancellationToken)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                await client.ConnectAsync(cancellationToken);
                // A false result is turned into an exception with a localized message. The client
                // is then disposed by the caller's using block without DisconnectAsync being
                // called.
                if (!await client.DownloadAsync(stream, deviceDataFile, cancellationToken))
                {
                    throw new System.Exception(Properties.CheckweigherConnectorText.DeviceDataDownloadFailed);
                }
                await client.DisconnectAsync(cancellationToken);
                // Downloading leaves the stream position at the end. Rewinding makes parsing start
                // at the first byte.
                stream.Position = 0;
                connection.DeviceData = DeviceData.DeviceData.LoadFromFile(stream);
                // Built from the parsed data, which is what LoginAsync later reads for the serial
                // number.
                connection.DeviceIdentification = new DeviceIdentification()
                {
                    ModelName = connection.DeviceData.Model,
                    SerialNumber = connection.DeviceData.SerialNumber
                };
            }
        }
    }
}
