using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Logging;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Checkweigher.Home
{
    /// <summary>
    /// Start page of the checkweigher: shows the device data of the connected checkweigher and reads
    /// it again on refresh and after a reconnect.
    /// </summary>
    public class HomeActivity : BaseActivity
    {
        private static readonly ILogger Logger = new Logger();
        private readonly ICore _core;
        private readonly IRemoteFileStore _fileStore;
        private bool _isUpdated;

        public HomeActivity(ICore core, IRemoteFileStore fileStore)
        {
            _core = core;
            _fileStore = fileStore;
        }

        /// <inheritdoc />
        public override string Name => "";

        /// <summary>
        /// Gets the device data of the connected checkweigher, or null without a checkweigher connection.
        /// </summary>
        public DeviceData.DeviceData DeviceData => (_core.Connection as CheckweigherConnection)?.DeviceData;

        /// <summary>
        /// Gets whether the core is connected to the device.
        /// </summary>
        public bool IsConnected => _core.CoreState == CoreState.Connected;

        /// <summary>
        /// Gets whether the device data was read since the activity was activated.
        /// </summary>
        public bool IsUpdated
        {
            get => _isUpdated;
            private set
            {
                _isUpdated = value;
                RaisePropertyChanged(nameof(IsUpdated));
            }
        }

        /// <summary>
        /// Lets the checkweigher write its device info file and reads it into the connection.
        /// </summary>
        public async Task UpdateContent(CancellationToken cancellationToken)
        {
            if (!(_core.Connection is CheckweigherConnection connection))
            {
                throw new InvalidOperationException();
            }

            var deviceDataFile = await connection.PrepareDeviceDataFileAsync(cancellationToken);
            using (var client = _fileStore.CreateClient())
            {
                var stream = new MemoryStream();
                await client.ConnectAsync(cancellationToken);
                if (!await client.DownloadAsync(stream, deviceDataFile, cancellationToken))
                {
                    throw new InvalidOperationException(Properties.CheckweigherConnectorText.DeviceDataDownloadFailed);
                }
                await client.DisconnectAsync(cancellationToken);
                stream.Position = 0;
                connection.DeviceData = Checkweigher.DeviceData.DeviceData.LoadFromFile(stream);
            }

            IsUpdated = true;
            RaiseAllPropertiesChanged();
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            _core.CoreStateChanged += _core_CoreStateChanged;
            if (IsConnected)
            {
                try
                {
                    await UpdateContent(cancellationToken);
                }
                catch (Exception ex)
                {
                    IsUpdated = false;
                    Logger.Error("Updating content threw an exception", ex);
                }
            }
        }

        protected override void OnDeactivate()
        {
            _core.CoreStateChanged -= _core_CoreStateChanged;
        }

        /// <summary>
        /// A reconnect reads the device data again; a disconnect marks it as not updated.
        /// </summary>
        private async void _core_CoreStateChanged(object sender, EventArgs e)
        {
            try
            {
                if (_core.CoreState == CoreState.Disconnected)
                {
                    IsUpdated = false;
                }
                else if (_core.CoreState == CoreState.Connected && !IsUpdated)
                {
                    await UpdateContent(CancellationTokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                IsUpdated = false;
                Logger.Error("Updating content threw an exception", ex);
            }

            RaisePropertyChanged(nameof(IsConnected));
        }
    }
}
