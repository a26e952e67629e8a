using System;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DirectConnect.v1;
using PRIRONOR.Lars3.DirectConnect.v2;

namespace PRIRONOR.Lars3.Balance.DirectConnect
{
    /// <summary>
    /// Answers the calibration program's direct connect requests for a balance. Each request is
    /// listed in <see cref="Requests" /> with its status; a refused request throws a
    /// System.ServiceModel.FaultException carrying the error code. A plain balance holds no test
    /// orders or configurations, so those requests are refused here; derived services answer them.
    /// </summary>
    public class DirectConnectService : ObservableObject, IDirectConnectServiceV2
    {
        protected const string ErrorNotConnected = "1100";
        protected const string ErrorTimeout = "1200";
        protected const string ErrorGeneral = "1500";
        protected const string ErrorConfiguration = "1370";
        protected const string ErrorTestOrder = "1353";
        protected const string ErrorTestResults = "1355";
        protected const string ErrorDiscardTestOrder = "1356";

        protected readonly IBalance _balance;
        protected readonly IWeightProvider _weightProvider;
        protected readonly CancellationToken _cancellationToken;

        private bool _requestInProgress;

        public DirectConnectService(IBalance balance, IWeightProvider weightProvider, CancellationToken cancellationToken)
        {
            _balance = balance;
            _weightProvider = weightProvider;
            _cancellationToken = cancellationToken;
            Requests = new ObservableCollection<Request>();
        }

        /// <summary>
        /// The requests answered so far, oldest first.
        /// </summary>
        public ObservableCollection<Request> Requests { get; }

        /// <summary>
        /// True while a request reads from the device.
        /// </summary>
        public bool RequestInProgress
        {
            get { return _requestInProgress; }
            protected set
            {
                if (_requestInProgress != value)
                {
                    _requestInProgress = value;
                    RaisePropertyChanged(nameof(RequestInProgress));
                }
            }
        }

        /// <summary>
        /// The error code of the request being answered; empty when it succeeded.
        /// </summary>
        protected string ErrorText { get; set; } = string.Empty;

        /// <summary>
        /// Serial number, model, manufacturer and displayed unit of the balance; the hash code joins
        /// them in this order: model, serial number, unit, manufacturer.
        /// </summary>
        public virtual async Task<ConnectedDeviceObject> GetConnectedDeviceObject()
        {
            RequestInProgress = true;
            var status = RequestStatus.Acknowledged;
            ErrorText = string.Empty;
            var serialNumber = string.Empty;
            var manufacturer = string.Empty;
            var modelName = string.Empty;
            var unitOfMeasure = string.Empty;
            try
            {
                serialNumber = await _balance.GetSerialNumberAsync(_cancellationToken);
                modelName = await _balance.GetModelNameAsync(_cancellationToken);
                manufacturer = await GetManufacturerAsync();
                IWeightSample weightSample = await _weightProvider.GetCurrentWeight(_cancellationToken);
                unitOfMeasure = weightSample.DisplayUnit.LocaleInvariantAbbreviation();
            }
            catch (TimeoutException)
            {
                status = RequestStatus.Timeout;
                ErrorText = ErrorTimeout;
            }
            catch (Connector.ConnectorException)
            {
                status = RequestStatus.Refused;
                ErrorText = ErrorNotConnected;
            }
            catch (Exception)
            {
                throw new System.ServiceModel.FaultException(ErrorGeneral);
            }
            finally
            {
                RequestInProgress = false;
            }

            Requests.Add(new Request(DateTime.Now, RequestedService.ConnectDevice, status));
            if (ErrorText != string.Empty)
            {
                throw new System.ServiceModel.FaultException(ErrorText);
            }

            return new ConnectedDeviceObject { DeviceHashcode = GetSHA256Value(modelName + serialNumber + unitOfMeasure + manufacturer), SerialNumber = serialNumber, Manufacturer = manufacturer, ModelName = modelName, UnitOfMeasure = unitOfMeasure };
        }

        public virtual Task<MiracalMessageReply> GetTestLoadConfiguration(MiracalConfigParam configurationObject)
        {
            return Refuse<MiracalMessageReply>(RequestedService.TestLoadConfiguration, ErrorConfiguration);
        }

        public virtual Task<MiracalMessageReply> GetElectricalConfiguration(MiracalConfigParam configurationObject)
        {
            return Refuse<MiracalMessageReply>(RequestedService.ElectricalConfiguration, ErrorConfiguration);
        }

        public virtual Task<TestOrderMessageReply> SendTestOrder(TestOrderMessage testOrder)
        {
            return Refuse<TestOrderMessageReply>(RequestedService.OrderDownload, ErrorTestOrder);
        }

        public virtual Task<MiracalMessageReply> DiscardTestOrder(SingleStringParam testOrder)
        {
            return Refuse<MiracalMessageReply>(RequestedService.TestOrderCancel, ErrorDiscardTestOrder);
        }

        public virtual Task<MiracalMessageReply> GetTestResults(MiracalTestResultMessageInput testResult)
        {
            return Refuse<MiracalMessageReply>(RequestedService.TestResults, ErrorTestResults);
        }

        /// <summary>
        /// Reads the current weight ("SI"); the answer is the weight as the balance shows it.
        /// </summary>
        public virtual async Task<PingReplyObject> Ping()
        {
            const string command = "SI";
            string answer;
            RequestInProgress = true;
            try
            {
                IWeightSample weightSample = await _weightProvider.GetCurrentWeight(_cancellationToken);
                answer = weightSample.Reading.ToString(weightSample.DisplayUnit, true, true);
                Requests.Add(new Request(DateTime.Now, RequestedService.CheckStatus, RequestStatus.Acknowledged));
            }
            catch (Exception)
            {
                Requests.Add(new Request(DateTime.Now, RequestedService.CheckStatus, RequestStatus.Refused));
                throw new System.ServiceModel.FaultException(ErrorNotConnected);
            }
            finally
            {
                RequestInProgress = false;
            }

            return new PingReplyObject { Command = command, Answer = answer };
        }

        protected Task<string> GetManufacturerAsync()
        {
            return _balance.GetManufacturerAsync(_cancellationToken);
        }

        /// <summary>
        /// The SHA-256 hash of the UTF-8 text as lower-case hex digits.
        /// </summary>
        protected static string GetSHA256Value(string value)
        {
            using (var sha256 = SHA256.Create())
            {
                byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        private Task<T> Refuse<T>(RequestedService requestedService, string errorCode)
        {
            ErrorText = errorCode;
            Requests.Add(new Request(DateTime.Now, requestedService, RequestStatus.Refused));
            return Task.FromException<T>(new System.ServiceModel.FaultException(ErrorText));
        }
    }
}
