using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lance.Platform.Services;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Ana.Connector
{
    /// <summary>
    /// The link to an instrument's service platform over USB. Calls run one at a time; a broken
    /// link raises <see cref="ConnectionFailed"/> and surfaces as a <see cref="ConnectorException"/>.
    /// </summary>
    public class AnaUsbConnection : IConnection
    {
        private readonly IPlatformService _platformService;
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public event EventHandler ConnectionFailed;

        public DeviceIdentification DeviceIdentification { get; }

        public AnaUsbConnection(DeviceIdentification deviceIdentification, IPlatformService platformService)
        {
            if (deviceIdentification == null)
            {
                throw new ArgumentNullException(nameof(deviceIdentification));
            }
            if (platformService == null)
            {
                throw new ArgumentNullException(nameof(platformService));
            }
            DeviceIdentification = deviceIdentification;
            _platformService = platformService;
        }

        public Task<string> GetModelNameAsync(CancellationToken cancellationToken)
        {
            return CallAsync(() => _platformService.GetInstrumentInfo().ModelName, cancellationToken);
        }

        public Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            return CallAsync(() => _platformService.GetInstrumentInfo().SerialNumber, cancellationToken);
        }

        public Task<InstrumentInfo> GetInstrumentInfoAsync(CancellationToken cancellationToken)
        {
            return CallAsync(() => _platformService.GetInstrumentInfo(), cancellationToken);
        }

        public Task<bool> EnterServiceAsync(CancellationToken cancellationToken, string userName)
        {
            return CallAsync(() => _platformService.EnterService(userName), cancellationToken);
        }

        public Task<bool> LeaveServiceAsync(CancellationToken cancellationToken)
        {
            return CallAsync(() => _platformService.LeaveService(), cancellationToken);
        }

        public Task<ServiceState> GetServiceStateAsync(CancellationToken cancellationToken)
        {
            return CallAsync(() => _platformService.GetServiceState(), cancellationToken);
        }

        public Task<string[]> GetListOfReportsAsync(CancellationToken cancellationToken)
        {
            return CallAsync(() => _platformService.GetListOfReports(), cancellationToken);
        }

        public Task<string> GetPropertyAsync(CancellationToken cancellationToken, string path)
        {
            return CallAsync(() => _platformService.GetProperty(path), cancellationToken);
        }

        public Task<byte[]> GetFileAsync(CancellationToken cancellationToken, string fileName)
        {
            return CallAsync(() => _platformService.GetFile(fileName), cancellationToken);
        }

        public Task CloseAsync(CancellationToken cancellationToken)
        {
            return CallAsync(() =>
            {
                _platformService.Close();
                return true;
            }, cancellationToken);
        }

        public void Dispose()
        {
            _semaphore.Dispose();
        }

        private async Task<T> CallAsync<T>(Func<T> call, CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return await Task.Run(call, cancellationToken);
            }
            catch (IOException e)
            {
                ConnectionFailed?.Invoke(this, EventArgs.Empty);
                throw new ConnectorException(e.Message, e);
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
