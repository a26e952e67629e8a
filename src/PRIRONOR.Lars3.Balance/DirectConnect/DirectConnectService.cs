using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DirectConnect.v1;
using PRIRONOR.Lars3.DirectConnect.v2;

namespace PRIRONOR.Lars3.Balance.DirectConnect
{
    /// <summary>
    /// Answers the calibration program's direct connect requests for a balance. Each request is
    /// listed in <see cref="Requests" /> with its status; a refused request throws a
    /// System.ServiceModel.FaultException carrying the error code. The program weighs its test loads
    /// with <see cref="Ping" /> (the current weight): the service keeps the test order it was sent,
    /// and the weights read for it are the order's results. The replies carry the hash code of the
    /// connected device.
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
        protected const string ErrorTestOrderConflict = "1350";
        protected const string InfoTestOrderAccepted = "1351";

        protected readonly IBalance _balance;
        protected readonly IWeightProvider _weightProvider;
        protected readonly CancellationToken _cancellationToken;

        private bool _requestInProgress;
        private string _deviceHashcode = string.Empty;
        private string _testOrderId;
        private readonly List<string> _testReadings = new List<string>();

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

            _deviceHashcode = GetSHA256Value(modelName + serialNumber + unitOfMeasure + manufacturer);
            return new ConnectedDeviceObject { DeviceHashcode = _deviceHashcode, SerialNumber = serialNumber, Manufacturer = manufacturer, ModelName = modelName, UnitOfMeasure = unitOfMeasure };
        }

        /// <summary>
        /// The weighing range the test loads are chosen for: the maximum capacity with its unit
        /// (I2) and the readability of the balance, as an XML document.
        /// </summary>
        public virtual Task<MiracalMessageReply> GetTestLoadConfiguration(MiracalConfigParam configurationObject)
        {
            return Serve(RequestedService.TestLoadConfiguration, ErrorConfiguration, async () =>
            {
                var capacity = await _balance.GetBalanceMaxCapacityAndWeightUnitAsync(_cancellationToken);
                var readability = await _balance.GetReadability(_cancellationToken);
                var configuration = new XElement("TestLoadConfiguration",
                    new XElement("MaxCapacity", new XAttribute("Unit", capacity.Key), capacity.Value),
                    new XElement("Readability", readability));
                return Reply(string.Empty, Encoding.UTF8.GetBytes(configuration.ToString()));
            });
        }

        /// <summary>
        /// A balance has no electrical configuration: the reply carries no data.
        /// </summary>
        public virtual Task<MiracalMessageReply> GetElectricalConfiguration(MiracalConfigParam configurationObject)
        {
            return Serve(RequestedService.ElectricalConfiguration, ErrorConfiguration, () => Task.FromResult(Reply(string.Empty, new byte[0])));
        }

        /// <summary>
        /// Keeps the test order; its ID is the certificate ID of the order document
        /// (TestOrder/AWITestOrderResponse/CertificateID). Refused (conflict) while another order is
        /// kept.
        /// </summary>
        public virtual Task<TestOrderMessageReply> SendTestOrder(TestOrderMessage testOrder)
        {
            return Serve(RequestedService.OrderDownload, ErrorTestOrder, () =>
            {
                if (_testOrderId != null)
                {
                    throw new System.ServiceModel.FaultException(ErrorTestOrderConflict);
                }

                var order = XDocument.Load(testOrder.TestOrderStream);
                _testOrderId = (string)order.Element("TestOrder")?.Element("AWITestOrderResponse")?.Element("CertificateID") ?? string.Empty;
                _testReadings.Clear();
                return Task.FromResult(new TestOrderMessageReply { replyObject = Header(InfoTestOrderAccepted) });
            });
        }

        /// <summary>
        /// Drops the kept test order with the weights read for it; refused when none is kept.
        /// </summary>
        public virtual Task<MiracalMessageReply> DiscardTestOrder(SingleStringParam testOrder)
        {
            return Serve(RequestedService.TestOrderCancel, ErrorDiscardTestOrder, () =>
            {
                if (_testOrderId == null)
                {
                    throw new System.ServiceModel.FaultException(ErrorDiscardTestOrder);
                }

                _testOrderId = null;
                _testReadings.Clear();
                return Task.FromResult(Reply(string.Empty, new byte[0]));
            });
        }

        /// <summary>
        /// The results of the kept test order: the weights read for it, one per line; the order is
        /// done then. Refused for another order ID.
        /// </summary>
        public virtual Task<MiracalMessageReply> GetTestResults(MiracalTestResultMessageInput testResult)
        {
            return Serve(RequestedService.TestResults, ErrorTestResults, () =>
            {
                if (_testOrderId == null || testResult?.TestOrderID != _testOrderId)
                {
                    throw new System.ServiceModel.FaultException(ErrorTestResults);
                }

                var data = Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, _testReadings));
                _testOrderId = null;
                _testReadings.Clear();
                return Task.FromResult(Reply(string.Empty, data));
            });
        }

        /// <summary>
        /// Reads the current weight ("SI"); the answer is the weight as the balance shows it. While a
        /// test order is kept, the weight joins its results.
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
                if (_testOrderId != null)
                {
                    _testReadings.Add(answer);
                }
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

        private MiracalReplyHeader Header(string statusCode)
        {
            return new MiracalReplyHeader { DeviceHashcode = _deviceHashcode, TimeStamp = DateTime.Now.ToShortDateString(), StatusCode = statusCode };
        }

        private MiracalMessageReply Reply(string statusCode, byte[] data)
        {
            return new MiracalMessageReply { Header = Header(statusCode), DataStream = new MemoryStream(data) };
        }

        /// <summary>
        /// Answers a request and lists it: a refusal passes its fault on, a timeout faults with
        /// <see cref="ErrorTimeout" />, a lost connection with <see cref="ErrorNotConnected" />, any
        /// other failure with the request's error code.
        /// </summary>
        private async Task<T> Serve<T>(RequestedService requestedService, string errorCode, Func<Task<T>> serve)
        {
            RequestInProgress = true;
            var status = RequestStatus.Refused;
            ErrorText = string.Empty;
            try
            {
                var reply = await serve();
                status = RequestStatus.Acknowledged;
                return reply;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                ErrorText = exception.Message;
                throw;
            }
            catch (TimeoutException)
            {
                status = RequestStatus.Timeout;
                ErrorText = ErrorTimeout;
            }
            catch (Connector.ConnectorException)
            {
                ErrorText = ErrorNotConnected;
            }
            catch (Exception)
            {
                ErrorText = errorCode;
            }
            finally
            {
                RequestInProgress = false;
                Requests.Add(new Request(DateTime.Now, requestedService, status));
            }

            throw new System.ServiceModel.FaultException(ErrorText);
        }
    }
}
