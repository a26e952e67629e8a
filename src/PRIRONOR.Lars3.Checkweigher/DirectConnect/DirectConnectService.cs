/*
 * Answers remote calibration requests for a checkweigher reached through the core's current
 * connection: device identity, test-load and electrical configuration, test order upload, order
 * discard, test results and ping. Most calls first require the connection to be a
 * CheckweigherConnection. They then ask it for device-side paths, move files through a client from
 * the remote file store, and add the device hash to the reply. Outcomes are logged in the
 * inherited Requests list, and failures go back to callers as a FaultException carrying a numeric
 * code. The shared ErrorText field is reset at the start of most calls, and the code later checks
 * it to decide whether to throw.
 */
namespace PRIRONOR.Lars3.Checkweigher.DirectConnect
{
    using PRIRONOR.Lars3.Balance;
    using PRIRONOR.Lars3.Balance.DirectConnect;
    using PRIRONOR.Lars3.Balance.Weighing;
    using PRIRONOR.Lars3.DirectConnect.v1;
    using PRIRONOR.Lars3.DirectConnect.v2;
    using PRIRONOR.Lars3.Logging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;

    /// <summary>
    /// DirectConnectService.
    /// </summary>
    public class DirectConnectService : Balance.DirectConnect.DirectConnectService
    {
        /// <summary>
        /// Codes are passed to callers as plain strings: Info1351 is the status code of a
        /// successful order reply, and the error codes are stored in ErrorText before being thrown.
        /// </summary>
        protected const string Info1351 = "1351";
        protected const string error1350 = "1350";
        protected const string error1353 = "1353";
        protected const string error1355 = "1355";
        protected const string error1356 = "1356";
        protected const string error1370 = "1370";
        protected const string error1380 = "1380";
        protected const string error1400 = "1400";
        /// <summary>
        /// The connection is read from the core on every call, so a connection that changes between
        /// calls is picked up without rebuilding the service.
        /// </summary>
        protected readonly ICore _core;
        /// <summary>
        /// A new client is created for every transfer and disposed by the surrounding using block
        /// once the transfer ends.
        /// </summary>
        private readonly IRemoteFileStore _fileStore;
        private readonly Logger _logger = new Logger();

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectConnectService" /> class.
        /// </summary>
        /// <param name="balance">The balance.</param>
        /// <param name="core">The core.</param>
        /// <param name="fileStore">FileDirect.</param>
        /// <param name="weightProvider">The weight provider.</param>
        /// <param name="cancellationToken">CancellationToken.</param>
        public DirectConnectService(IBalance balance, ICore core, IRemoteFileStore fileStore, IWeightProvider weightProvider, CancellationToken cancellationToken) : base(balance, weightProvider, cancellationToken)
        {
            _core = core;
            _fileStore = fileStore;
        }

        /// <inheritdoc />
        public override async Task<ConnectedDeviceObject> GetConnectedDeviceObject()
        {
            // The finally block clears this flag on every exit path, including the rethrown 1500
            // fault.
            RequestInProgress = true;
            var status = RequestStatus.Acknowledged;
            ErrorText = string.Empty;
            var serialNumber = string.Empty;
            var manufacturer = string.Empty;
            var modelName = string.Empty;
            var unitOfMeasure = string.Empty;
            try
            {
                // Device data is null when the connection is not a checkweigher connection or no
                // info path is reported. All fields then stay empty, and the request is still
                // acknowledged.
                var deviceData = await GetDeviceDataFromDeviceAsync(_cancellationToken);
                if (deviceData != null)
                {
                    serialNumber = deviceData.SerialNumber;
                    modelName = deviceData.Model;
                    manufacturer = await _balance.GetManufacturerAsync(_cancellationToken);
                    // A null Lanes list makes the comparison false, so the unit stays empty; only
                    // the first lane's weight unit is used.
                    if (deviceData.Lanes?.Count > 0)
                    {
                        unitOfMeasure = deviceData.Lanes[0].WeightUnit;
                    }
                }
            }
            catch (TimeoutException)
            {
                // Timeouts and connector errors are recorded and thrown after logging. Any other
                // exception is thrown from the catch, so no Request entry is added for it.
                status = RequestStatus.Timeout;
                ErrorText = "1200";
            }
            catch (Connector.ConnectorException)
            {
                status = RequestStatus.Refused;
                ErrorText = "1100";
            }
            catch (Exception)
            {
                throw new System.ServiceModel.FaultException("1500");
            }
            finally
            {
                RequestInProgress = false;
            }

            // The request is recorded before the fault is thrown, so failed connects appear in the
            // request history too.
            Requests.Add(new Request(DateTime.Now, RequestedService.ConnectDevice, status));
            if (ErrorText != string.Empty)
            {
                throw new System.ServiceModel.FaultException(ErrorText);
            }
            // The hash input is model, serial, unit and manufacturer joined in the same order as
            // in GetHashCodeFromDeviceAsync; for example model "X", serial "42", unit "g" and
            // manufacturer "M" hash the string "X42gM".
            return new ConnectedDeviceObject { DeviceHashcode = GetSHA256Value(modelName + serialNumber + unitOfMeasure + manufacturer), SerialNumber = serialNumber, Manufacturer = manufacturer, ModelName = modelName, UnitOfMeasure = unitOfMeasure };
        }

        /// <inheritdoc />
        public override async Task<MiracalMessageReply> GetTestLoadConfiguration(MiracalConfigParam configurationObject)
        {
            // Both configuration calls share GetMiracalConfiguration; the service value chooses
            // the path key and is the type recorded in the request history.
            return await GetMiracalConfiguration(configurationObject, RequestedService.TestLoadConfiguration);
        }

        /// <inheritdoc />
        public override async Task<MiracalMessageReply> GetElectricalConfiguration(MiracalConfigParam configurationObject)
        {
            return await GetMiracalConfiguration(configurationObject, RequestedService.ElectricalConfiguration);
        }

        /// <summary>
        /// Gets the miracal configuration.
        /// </summary>
        /// <param name="configurationObject">The configuration object.</param>
        /// <param name="requestedService">The requested service.</param>
        /// <returns>The response message.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Checkweigher application not connected;Interface not ready;</exception>
        private async Task<MiracalMessageReply> GetMiracalConfiguration(MiracalConfigParam configurationObject, RequestedService requestedService)
        {
            // Without a checkweigher connection the fault is thrown before any request is
            // recorded.
            var connection = _core.Connection as CheckweigherConnection;
            if (connection == null)
            {
                throw new System.ServiceModel.FaultException("1100");
            }
            // The caller's hash is only logged; it is not compared with the device's hash.
            _logger.Info(configurationObject.DeviceHashcode);
            var status = RequestStatus.Acknowledged;
            ErrorText = string.Empty;
            var hashCode = string.Empty;
            var dataStream = new MemoryStream();
            try
            {
                // CancellationToken.None keeps the service token from interrupting the
                // configuration fetch and download; only the later hash lookup uses the service
                // token.
                var response = await connection.GetMiracalConfigurationAsync(CancellationToken.None);
                // Electrical requests read electricalInfoPath and every other service reads
                // productsInfoPath. A missing or empty value skips the download, and the reply
                // then carries an empty stream.
                response.ResponseData.TryGetValue(requestedService == RequestedService.ElectricalConfiguration ? "electricalInfoPath" : "productsInfoPath", out var infoPath);
                if (!string.IsNullOrEmpty(infoPath))
                {
                    using (var client = _fileStore.CreateClient())
                    {
                        await client.ConnectAsync(CancellationToken.None);
                        await client.DownloadAsync(dataStream,
                            GetLarsIIISubstring(infoPath),
                            CancellationToken.None);
                    }
                }

                // The hash lookup downloads and parses the device information file again,
                // separately from the configuration download above.
                hashCode = await GetHashCodeFromDeviceAsync(_cancellationToken);
            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message);
                // Any failure in the fetch, download or hash lookup is reported as Refused with
                // code 1370.
                status = RequestStatus.Refused;
                ErrorText = error1370;
            }
            var dateTime = DateTime.Now;
            Requests.Add(new Request(dateTime, requestedService, status));
            if (!string.IsNullOrEmpty(ErrorText))
            {
                throw new System.ServiceModel.FaultException(ErrorText);
            }
            // The buffer is rewound so the copy below starts at the first byte.
            dataStream.Seek(0, SeekOrigin.Begin);

            var configReply = new MiracalMessageReply
            {
                Header = new MiracalReplyHeader
                {
                    DeviceHashcode = hashCode,
                    TimeStamp = dateTime.ToShortDateString(),
                    StatusCode = string.Empty
                },
                DataStream = new MemoryStream()
            };
            dataStream.Seek(0, SeekOrigin.Begin);
            await dataStream.CopyToAsync(configReply.DataStream);
            // The reply stream is rewound so the caller reads it from the start.
            configReply.DataStream.Seek(0, SeekOrigin.Begin);
            return configReply;
        }

        /// <summary>
        /// Gets the larsIII substring. 
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>The substring.</returns>
        private string GetLarsIIISubstring(string fileName)
        {
            // The ordinal, case-sensitive search keeps the path from the last occurrence on; for
            // example "D:\data\LarsIII\orders\a.xml" becomes "LarsIII\orders\a.xml", and a path
            // without the marker is returned unchanged.
            var larsIndex = fileName.LastIndexOf("LarsIII\\orders", StringComparison.Ordinal);
            if (larsIndex == -1)
            {
                return fileName;
            }
            return fileName.Substring(larsIndex);
        }

        /// <summary>
        /// Gets the larsIII substring. 
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="responseData">The paths.</param>
        /// <returns>The substring.</returns>
        private string GetLarsIIISubstringNoRoot(string fileName, Dictionary<string, string> responseData)
        {
            // The path needs the "orderPath" entry; when it is missing, null is returned.
            responseData.TryGetValue("orderPath", out var orderPath);
            if (orderPath == null)
            {
                return null;
            }
            // TrimStart removes any mix of leading dots and backslashes; for example
            // ".\LarsIII\orders" with "C1.xml" gives "LarsIII\orders\C1.xml".
            return Path.Combine(orderPath.TrimStart('.', '\\'), fileName);
        }

        /// <inheritdoc />
        public override async Task<TestOrderMessageReply> SendTestOrder(TestOrderMessage testOrder)
        {
            // Only the connection type is checked here; TransferOrder reads the connection again
            // and repeats the check.
            if (!(_core.Connection is CheckweigherConnection))
            {
                throw new System.ServiceModel.FaultException("1100");
            }

            var status = RequestStatus.Acknowledged;
            ErrorText = string.Empty;
            var hashCode = string.Empty;
            try
            {
                // The hash is read before the upload, so a failed hash lookup stops the order from
                // being sent.
                hashCode = await GetHashCodeFromDeviceAsync(_cancellationToken);
                // When a path is missing, TransferOrder returns null, and reading ResponseData
                // then throws into the general catch, giving code 1353.
                var response = await TransferOrder(testOrder.TestOrderStream, _cancellationToken);
                response.ResponseData.TryGetValue("status", out var resultstring);
                if (resultstring != "OK")
                {
                    // A "conflict" status maps to 1350. Any other non-"OK" value, including a
                    // missing status, maps to 1353.
                    ErrorText = resultstring == "conflict" ? error1350 : error1353;
                }
            }
            catch (TimeoutException exception)
            {
                _logger.Error(exception.Message);
                // Only timeouts change the status; other exceptions leave it Acknowledged while
                // still failing with 1353.
                status = RequestStatus.Timeout;
                ErrorText = error1353;
            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message);
                ErrorText = error1353;
            }

            var dateTime = DateTime.Now;
            Requests.Add(new Request(dateTime, RequestedService.OrderDownload, status));
            if (!string.IsNullOrEmpty(ErrorText))
            {
                throw new System.ServiceModel.FaultException(ErrorText);
            }
            // A successful upload is answered with the Info1351 status code and the hash read
            // before the transfer.
            return new TestOrderMessageReply
            {
                replyObject = new MiracalReplyHeader
                {
                    DeviceHashcode = hashCode,
                    TimeStamp = dateTime.ToShortDateString(),
                    StatusCode = Info1351
                }
            };
        }

        /// <summary>
        /// Transfers the order.
        /// </summary>
        /// <param name="testOrderStream">The test order.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Response message.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Checkweigher application not connected</exception>
        private async Task<Communication.ResponseMessage> TransferOrder(Stream testOrderStream, CancellationToken cancellationToken)
        {
            var connection = _core.Connection as CheckweigherConnection;
            if (connection == null)
            {
                throw new System.ServiceModel.FaultException("1100");
            }
            // The path response supplies the relative orderPath used for the upload and the
            // orderFullPath that is sent to the device.
            var responsePath = await connection.GetMiracalPathAsync(CancellationToken.None);
            responsePath.ResponseData.TryGetValue("orderPath", out var orderPath);
            if (string.IsNullOrEmpty(orderPath))
            {
                return null;
            }

            // The order is buffered in memory so it can be read twice, once to parse the
            // certificate ID and once to upload, even if the source stream cannot seek.
            var memoryStream = new MemoryStream();
            await testOrderStream.CopyToAsync(memoryStream);
            memoryStream.Seek(0, SeekOrigin.Begin);
            var certificateID = GetCertificateID(memoryStream);

            // ".xml" is added in both cases; for example certificate "C123" gives "C123.xml",
            // while an empty or path-like ID gives "TestOrder.xml.xml".
            var tempFilename = (IsPlainFileName(certificateID) ? certificateID : "TestOrder.xml") + ".xml";
            // The same variable now holds the device-side full path, which replaces the relative
            // path checked above.
            responsePath.ResponseData.TryGetValue("orderFullPath", out orderPath);
            if (string.IsNullOrEmpty(orderPath))
            {
                return null;
            }
            var fullFilenameDestination = Path.Combine(orderPath, tempFilename);

            using (var client = _fileStore.CreateClient())
            {
                // GetCertificateID read the buffer to its end, so it has to be rewound before the
                // upload.
                memoryStream.Seek(0, SeekOrigin.Begin);
                await client.ConnectAsync(cancellationToken);
                // The orderPath entry was checked as non-empty above, so the relative target path
                // here is not null.
                await client.UploadAsync(memoryStream,
                    GetLarsIIISubstringNoRoot(tempFilename, responsePath.ResponseData),
                    cancellationToken);
            }
            // The device is told to load the file only after the upload has finished and the
            // client has been disposed.
            var response = await connection.SendMiracalOrderAsync(fullFilenameDestination, cancellationToken);
            memoryStream.Dispose();
            return response;
        }

        /// <inheritdoc />
        public override async Task<MiracalMessageReply> DiscardTestOrder(SingleStringParam testOrder)
        {
            var connection = _core.Connection as CheckweigherConnection;
            if (connection == null)
            {
                throw new System.ServiceModel.FaultException("1100");
            }
            var status = RequestStatus.Acknowledged;
            ErrorText = string.Empty;
            var hashCode = string.Empty;
            var memoryStream = new MemoryStream();
            try
            {
                // The hash is fetched first; if it fails, the order is not discarded.
                hashCode = await GetHashCodeFromDeviceAsync(_cancellationToken);
                var response = await connection.DiscardMiracalOrderAsync(CancellationToken.None);
                response.ResponseData.TryGetValue("status", out var resultString);
                // Only a "Discarded" status leads to a result download. Any other status is not
                // treated as an error, and the reply then carries an empty stream.
                if (resultString == "Discarded")
                {
                    response.ResponseData.TryGetValue("resultPath", out var resultFile);
                    // The file-name check rejects a missing resultPath and a path that ends in a
                    // directory separator.
                    if (!string.IsNullOrEmpty(Path.GetFileName(resultFile)))
                    {
                        using (var client = _fileStore.CreateClient())
                        {
                            await client.ConnectAsync(_cancellationToken);
                            await client.DownloadAsync(memoryStream,
                                GetLarsIIISubstring(resultFile),
                            _cancellationToken);

                        }
                        // The result is confirmed to the device after the download; a non-"OK"
                        // confirmation fails the call with 1380.
                        var responseDiscard = await connection.ConfirmMiracalResultAsync(resultFile, _cancellationToken);
                        responseDiscard.ResponseData.TryGetValue("status", out resultString);
                        if (resultString != "OK")
                        {
                            ErrorText = error1380;
                        }
                    }
                }
            }
            catch (TimeoutException exception)
            {
                // Timeouts are marked Timeout. Other exceptions keep Acknowledged, and both use
                // code 1356.
                status = RequestStatus.Timeout;
                _logger.Error(exception.Message);
                ErrorText = error1356;
            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message);
                ErrorText = error1356;
            }
            var dateTime = DateTime.Now;
            Requests.Add(new Request(dateTime, RequestedService.TestOrderCancel, status));
            if (!string.IsNullOrEmpty(ErrorText))
            {
                throw new System.ServiceModel.FaultException(ErrorText);
            }
            // The download left the position at the end; the rewind lets the copy below include
            // the whole result.
            memoryStream.Seek(0, SeekOrigin.Begin);

            var messageReply = new MiracalMessageReply
            {
                Header = new MiracalReplyHeader
                {
                    DeviceHashcode = hashCode,
                    TimeStamp = dateTime.ToShortDateString(),
                    StatusCode = string.Empty
                },
                DataStream = new MemoryStream()
            };
            memoryStream.Seek(0, SeekOrigin.Begin);
            await memoryStream.CopyToAsync(messageReply.DataStream);
            messageReply.DataStream.Seek(0, SeekOrigin.Begin);
            return messageReply;
        }

        /// <inheritdoc />
        public override async Task<MiracalMessageReply> GetTestResults(MiracalTestResultMessageInput testResult)
        {
            CheckweigherConnection connection = _core.Connection as CheckweigherConnection;
            if (connection == null)
            {
                throw new System.ServiceModel.FaultException("1100");
            }

            var status = RequestStatus.Acknowledged;
            ErrorText = string.Empty;
            var hashCode = string.Empty;
            var memoryStream = new MemoryStream();
            try
            {
                hashCode = await GetHashCodeFromDeviceAsync(_cancellationToken);
                // Results are requested by the caller's test order ID, and the service token
                // applies to every step.
                var response = await connection.GetMiracalResult(testResult.TestOrderID, _cancellationToken);
                response.ResponseData.TryGetValue("status", out var resultString);
                // The file is downloaded and confirmed only when the first status is "OK";
                // otherwise resultString keeps the non-"OK" value.
                if (resultString == "OK")
                {
                    response.ResponseData.TryGetValue("resultPath", out var resultFile);
                    if (!string.IsNullOrEmpty(Path.GetFileName(resultFile)))
                    {
                        using (var client = _fileStore.CreateClient())
                        {
                            await client.ConnectAsync(_cancellationToken);
                            await client.DownloadAsync(memoryStream,
                            GetLarsIIISubstring(resultFile),
                            _cancellationToken);
                        }
                        var responseDiscard = await connection.ConfirmMiracalResultAsync(resultFile, _cancellationToken);
                        // The confirmation status overwrites resultString, so the check below
                        // fails the call when the result fetch or the confirmation is not "OK". An
                        // "OK" result with no file name succeeds with an empty stream.
                        responseDiscard.ResponseData.TryGetValue("status", out resultString);
                    }
                }
                if (resultString != "OK")
                {
                    ErrorText = error1355;
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message);
                // Every exception here is reported as Refused with code 1356, which differs from
                // the 1355 used for a non-"OK" status.
                ErrorText = error1356;
                status = RequestStatus.Refused;
            }
            var dateTime = DateTime.Now;
            Requests.Add(new Request(dateTime, RequestedService.TestResults, status));
            if (!string.IsNullOrEmpty(ErrorText))
            {
                throw new System.ServiceModel.FaultException(ErrorText);
            }

            memoryStream.Seek(0, SeekOrigin.Begin);

            var messageReply = new MiracalMessageReply
            {
                Header = new MiracalReplyHeader
                {
                    DeviceHashcode = hashCode,
                    TimeStamp = dateTime.ToShortDateString(),
                    StatusCode = string.Empty
                },
                DataStream = new MemoryStream()
            };
            memoryStream.Seek(0, SeekOrigin.Begin);
            await memoryStream.CopyToAsync(messageReply.DataStream);
            messageReply.DataStream.Seek(0, SeekOrigin.Begin);
            return messageReply;
        }

        /// <summary>
        /// Gets the device data from the device.
        /// </summary>
        /// <param name="cancellationToken">CancellationToken.</param>
        /// <returns>The device data, or null if not available.</returns>
        private async Task<PRIRONOR.Lars3.Checkweigher.DeviceData.DeviceData> GetDeviceDataFromDeviceAsync(CancellationToken cancellationToken)
        {
            // Returns null instead of throwing, so the identity and hash paths can go on with
            // empty values.
            var connection = _core.Connection as CheckweigherConnection;
            if (connection == null)
            {
                return null;
            }
            var response = await connection.GetDeviceConfigurationAsync(cancellationToken);
            response.ResponseData.TryGetValue("deviceInfoPath", out var infoPath);
            if (string.IsNullOrEmpty(infoPath))
            {
                return null;
            }
            var memoryStream = new MemoryStream();
            using (var client = _fileStore.CreateClient())
            {
                // The download ignores the token parameter; only the configuration request above
                // can be cancelled.
                await client.ConnectAsync(CancellationToken.None);
                await client.DownloadAsync(memoryStream,
                    GetLarsIIISubstring(infoPath),
                    CancellationToken.None);
            }
            // The parser reads from the current position, so the stream is rewound first.
            memoryStream.Seek(0, SeekOrigin.Begin);
            return PRIRONOR.Lars3.Checkweigher.DeviceData.DeviceData.LoadFromFile(memoryStream);
        }

        /// <summary>
        /// Gets Hashcode.
        /// </summary>
        /// <param name="cancellationToken">CancellationToken.</param>
        /// <returns>Hashcode.</returns>
        private async Task<string> GetHashCodeFromDeviceAsync(CancellationToken cancellationToken)
        {
            var deviceData = await GetDeviceDataFromDeviceAsync(cancellationToken);
            if (deviceData == null)
            {
                // Without device data, an empty hash string is returned rather than a hash of
                // empty fields.
                return string.Empty;
            }
            var serialNumber = deviceData.SerialNumber;
            var modelName = deviceData.Model;
            // Uses the inherited manufacturer lookup, not the balance call used in
            // GetConnectedDeviceObject.
            var manufacturer = await GetManufacturerAsync();

            // Same unit rule as GetConnectedDeviceObject: only the first lane's unit, or empty
            // when there are no lanes.
            var unitOfMeasure = deviceData.Lanes?.Count > 0 ? deviceData.Lanes[0].WeightUnit : string.Empty;
            return GetSHA256Value(modelName + serialNumber + unitOfMeasure + manufacturer);
        }

        /// <inheritdoc />
        public override async Task<PingReplyObject> Ping()
        {
            var connection = _core.Connection as CheckweigherConnection;
            if (connection == null)
            {
                throw new System.ServiceModel.FaultException("1100");
            }
            string command, answer;
            try
            {
                var dateTime = DateTime.Now;
                // The current time is sent in the round-trip "o" format, and the recorded request
                // uses that same timestamp.
                var response = await connection.PingAsync(dateTime.ToString("o"), _cancellationToken);
                response.ResponseData.TryGetValue("Send", out command);
                // The Send and Answer values are returned as received; missing keys leave them
                // null.
                response.ResponseData.TryGetValue("Answer", out answer);
                Requests.Add(new Request(dateTime, RequestedService.CheckStatus, RequestStatus.Acknowledged));
            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message);
                // A failed ping is recorded as Refused and reported with 1100, the same code used
                // for a missing connection.
                Requests.Add(new Request(DateTime.Now, RequestedService.CheckStatus, RequestStatus.Refused));
                throw new System.ServiceModel.FaultException("1100");
            }
            return new PingReplyObject
            {
                Command = command,
                Answer = answer
            };
        }

        /// <summary>
        /// Determines whether the name is a non-empty single file name without any directory parts.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the name can be used as a file name.</returns>
        private static bool IsPlainFileName(string name)
        {
            // "." and ".." are rejected separately because they contain no invalid characters but
            // refer to directories. For example, "C1" passes, while "" or a name containing a path
            // separator fails.
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name != "."
                && name != "..";
        }

        /// <summary>
        /// Gets the certificate ID.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns>The certificate ID.</returns>
        private string GetCertificateID(Stream stream)
        {
            // An empty ID is returned when the node is missing or the XML cannot be parsed, and
            // TransferOrder then uses the default file name.
            var testOrderID = string.Empty;
            try
            {
                var testPlanDocument = new XmlDocument();
                testPlanDocument.Load(stream);
                // The path is evaluated from the document node, so the root element must be
                // TestOrder, with AWITestOrderResponse and then CertificateID below it.
                var idNode = testPlanDocument.SelectSingleNode("TestOrder/AWITestOrderResponse/CertificateID");
                if (idNode != null)
                {
                    testOrderID = idNode.InnerText;
                }
            }
            catch (Exception)
            {
                testOrderID = "";
            }

            return testOrderID;
        }
    }
}
