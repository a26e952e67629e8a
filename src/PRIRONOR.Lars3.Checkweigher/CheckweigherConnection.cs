/*
 * Holds one command and event session with a checkweigher through an Engine on a fixed port.
 * Connect creates the Engine and starts a one-shot timer that polls for event messages. The timer
 * re-arms only after each read finishes and raises Event for every message received. A failed read
 * is logged, raises ConnectionFailed and stops polling for good. Every command method builds a
 * CommandMessage and sends it through the same Engine. LoginAsync needs DeviceData to be set
 * first, and CloseAsync unhooks the timer, logs out and then always disposes the Engine.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Checkweigher.Communication;
using PRIRONOR.Lars3.Checkweigher.DeviceData;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Checkweigher
{
    public class CheckweigherConnection : IConnection
    {
        /// <summary>
        /// Records every received event at debug level and any exception from the polling loop.
        /// </summary>
        private readonly ILogger             _logger = new Logger();
        /// <summary>
        /// With AutoReset false, Elapsed fires once per Start. The tick handler restarts the timer
        /// only after its read completes, so two polls never overlap.
        /// </summary>
        private readonly System.Timers.Timer _timer  = new System.Timers.Timer { AutoReset = false };
        /// <summary>
        /// Stays null until Connect runs. Every command and every poll goes through it, so calling
        /// them before Connect throws NullReferenceException.
        /// </summary>
        private          Engine              _engine;
        /// <summary>
        /// Set by a successful LoginAsync and cleared at the start of LogoutAsync. Only
        /// RegisterMiracalOrderAsync and CreateTestMiracalOrderAsync send it; every other command
        /// sends an empty token.
        /// </summary>
        private          string              _sessionToken;

        /// <summary>
        /// Passed together with Configuration.Host to the Engine, so only the host part of the
        /// address can be configured.
        /// </summary>
        private const int Port          = 9002;
        /// <summary>
        /// Interval in milliseconds between the end of one event poll and the start of the next.
        /// </summary>
        private const int EventScanInterval = 100;
        /// <summary>
        /// Creates a new instance of CheckweigherConnection
        /// </summary>
        /// <param name="configuration">LAN configuration</param>
        public CheckweigherConnection(LanConfiguration configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// LAN configuration
        /// </summary>
        public LanConfiguration Configuration { get; }

        /// <inheritdoc />
        public void Dispose()
        {
          // Before Connect, _engine is null and this does nothing.
          _engine?.Dispose();
        }

        /// <inheritdoc />
        public event EventHandler ConnectionFailed; 

        /// <summary>
        /// Filled by CheckweigherConnector from the downloaded device data file, using its model
        /// name and serial number.
        /// </summary>
        public DeviceIdentification DeviceIdentification { get; internal set; }

        /// <summary>
        /// Device data
        /// </summary>
        public DeviceData.DeviceData DeviceData { get; internal set; }

        /// <inheritdoc />
        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            // Unhooking and stopping come first so that no new poll is started against an Engine
            // that is about to be disposed.
            _timer.Elapsed -= _timer_Tick;
            _timer.Stop();
            try
            {
                // A failed or cancelled logout still reaches the finally block, so the Engine is
                // always released.
                await LogoutAsync(cancellationToken);
            }
            finally
            {
                Dispose();
            }
        }


        /// <summary>
        /// This event is called whenever the Checkweigher asynchronously notifies the 
        /// LARS of an event
        /// </summary>
        public event EventHandler<EventMessage> Event;

        /// <summary>
        /// Raises the ConnectionFailed event
        /// </summary>
        protected void OnConnectionFailed()
        {
            // Raised only from the polling loop, after the failing exception has been logged.
            ConnectionFailed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Must run before any command or LoginAsync. It creates the Engine for the configured host
        /// and arms the first poll 100 ms later.
        /// </summary>
        internal void Connect(CancellationToken cancellationToken)
        {
            _engine = new Engine(Configuration.Host, Port);
            _timer.Elapsed += _timer_Tick;
            _timer.Interval = EventScanInterval;
            _timer.Start();
        }

        /// <summary>
        /// This handler is async void and runs on a timer thread, so every exception has to be
        /// caught here; none can reach a caller. The timer is restarted only when a read succeeds.
        /// After a failure it stays stopped and ConnectionFailed is raised exactly once.
        /// </summary>
        private async void _timer_Tick(object sender, EventArgs e)
        {
            try
            {
                _timer.Stop();
                // Polls cannot be cancelled by callers. A null result means that no event was
                // pending, and the loop simply re-arms.
                var eventMessage = await _engine.TryReadEventMessageAsync(CancellationToken.None);
                if (eventMessage != null)
                {
                    OnEvent(eventMessage);
                }
                _timer.Start();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                OnConnectionFailed();
            }
        }

        /// <summary>
        /// The single path every command takes to the Engine, so all commands share the Engine
        /// created by Connect.
        /// </summary>
        private Task<ResponseMessage> ProcessCommandAsync(CommandMessage commandMessage, CancellationToken cancellationToken)
        {
            return _engine.ProcessCommandAsync(commandMessage, cancellationToken);
        }

        protected virtual void OnEvent(EventMessage e)
        {
            _logger.Debug($"Received asynchronous event: {e.EventData}");
            Event?.Invoke(this, e);
        }

        /// <summary>
        /// Sends the user name with a fresh request code and the response code derived from it. The
        /// response code depends on DeviceData.SerialNumber, so the device data must be loaded
        /// before this call.
        /// </summary>
        public async Task LoginAsync(string user, AccessLevel accessLevel, CancellationToken cancellationToken)
        {
            var requestCode = Authenticator.CreateRandomRequestCode();
            var responseCode = Authenticator.CreateResponseCode(requestCode, DeviceData.SerialNumber, accessLevel);
            var commandMessage = new CommandMessage()
            {
                Command = "LOGIN",
                Token = "",
                Args = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"name", user},
                    {"challengeCode", requestCode},
                    {"responseCode", responseCode }
                }
            };
            var responseMessage = await ProcessCommandAsync(commandMessage, cancellationToken);
            // The result is upper-cased first, so "ok" and "Ok" are accepted. Any other result
            // throws InvalidOperationException and leaves the previous token in place.
            if (responseMessage.ResponseData["loginResult"].ToUpper().Equals("OK"))
            {
                _sessionToken = responseMessage.ResponseData["token"];
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        public async Task LogoutAsync(CancellationToken cancellationToken)
        {
            // The token is cleared before the command is sent, so it is gone even if the logout
            // command itself fails.
            _sessionToken = null;
            var commandMessage = new CommandMessage()
            {
                Command = "LOGOUT",
                Token = ""
            };
            await ProcessCommandAsync(commandMessage, cancellationToken);
        }

        /// <summary>
        /// Asks the device for its device-info file only and ignores the response. The returned
        /// relative path is always LarsIII/DeviceInfo.xml, joined with the platform's separator,
        /// and the connector then downloads it from the file store.
        /// </summary>
        public async Task<string> PrepareDeviceDataFileAsync(CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "PREPARE",
                Token = "",
                Args = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"deviceInfo", "yes"},
                    {"asFound", "no"}
                }
            };
            await ProcessCommandAsync(commandMessage, cancellationToken);
            return System.IO.Path.Combine("LarsIII", "DeviceInfo.xml");
        }
        /// <summary>
        /// Unlike PrepareDeviceDataFileAsync, the folder returned here comes from the device's
        /// response under "asFoundFolder".
        /// </summary>
        public async Task<string> CreateAsFoundFilesAsync(CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "PREPARE",
                Token = "",
                Args = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"deviceInfo", "no"},
                    {"asFound", "yes"}
                }
            };
            var responseMessage = await ProcessCommandAsync(commandMessage, cancellationToken);
            return responseMessage.ResponseData["asFoundFolder"];
        }

        /// <summary>
        /// The folder returned here comes from the device's response under "asLeftFolder".
        /// </summary>
        public async Task<string> CreateAsLeftFilesAsync(CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "FINALIZE",
                Token = "",
                Args = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"asLeft", "yes"}
                }
            };
            var responseMessage = await ProcessCommandAsync(commandMessage, cancellationToken);
            return responseMessage.ResponseData["asLeftFolder"];
        }

        /// <summary>
        /// Sends the order path with the session token from LoginAsync, so it is meant to run after
        /// a successful login.
        /// </summary>
        public async Task RegisterMiracalOrderAsync(string path, CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "MIRACALORDER",
                Token = _sessionToken,
                Args = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"orderPath", path }
                }
            };
            await ProcessCommandAsync(commandMessage, cancellationToken);
        }

        /// <summary>
        /// Uses a fixed fake id and order id, and returns the order path reported by the device.
        /// </summary>
        public async Task<string> CreateTestMiracalOrderAsync(CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "MIRACALORDERFAKE",
                Token = _sessionToken,
                Args = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"fakeId", "0" },
                    {"orderId", "ooo111" }
                }
            };
            var responseMessage = await ProcessCommandAsync(commandMessage, cancellationToken);
            return responseMessage.ResponseData["orderPath"];
        }

        /// <summary>
        /// Sends the same PREPARE request as PrepareDeviceDataFileAsync but hands back the raw
        /// response instead of a file path.
        /// </summary>
        public async Task<ResponseMessage> GetDeviceConfigurationAsync(CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "PREPARE",
                Token = "",
                Args = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"deviceInfo", "yes"},
                    {"asFound", "no"}
                }
            };
            return await ProcessCommandAsync(commandMessage, cancellationToken);
        }

        /// <summary>
        /// Requests only the miracal information and returns the raw response for the caller to
        /// read.
        /// </summary>
        public async Task<ResponseMessage> GetMiracalConfigurationAsync(CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "PREPARE",
                Token = "",
                Args = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"miracalinfo", "yes"}
                }
            };
            return await ProcessCommandAsync(commandMessage, cancellationToken);
        }

        public async Task<ResponseMessage> GetMiracalPathAsync(CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "MIRACALPATH",
                Token = string.Empty
            };
            return await ProcessCommandAsync(commandMessage, cancellationToken);
        }

        /// <summary>
        /// Same command and argument as RegisterMiracalOrderAsync, but with an empty token, and the
        /// response is returned.
        /// </summary>
        public async Task<ResponseMessage> SendMiracalOrderAsync(string path, CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "MIRACALORDER",
                Token = string.Empty,
                Args = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"orderPath", path }
                }
            };
            return await ProcessCommandAsync(commandMessage, cancellationToken);
        }

        public async Task<ResponseMessage> GetMiracalResult(string order, CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "MIRACALRESULT",
                Token = string.Empty,
                Args = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"order", order }
                }
            };
            return await ProcessCommandAsync(commandMessage, cancellationToken);
        }

        public async Task<ResponseMessage> ConfirmMiracalResultAsync(string resultPath, CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "MIRACALRESULTCONFIRM",
                Token = string.Empty,
                Args = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"resultPath", resultPath }
                }
            };
            return await ProcessCommandAsync(commandMessage, cancellationToken);
        }

        public async Task<ResponseMessage> DiscardMiracalOrderAsync(CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "MIRACALDISCARD",
                Token = string.Empty
            };
            return await ProcessCommandAsync(commandMessage, cancellationToken);
        }

        /// <summary>
        /// The caller's timestamp is sent unchanged under "Send", so its format is decided by the
        /// caller.
        /// </summary>
        public async Task<ResponseMessage> PingAsync(string timeStamp, CancellationToken cancellationToken)
        {
            var commandMessage = new CommandMessage()
            {
                Command = "PING",
                Token = string.Empty,
                Args = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"Send", timeStamp }
                }
            };
            return await ProcessCommandAsync(commandMessage, cancellationToken);
        }
    }
}
