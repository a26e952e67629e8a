using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Base of every SICS command: a request code with arguments, the response codes that answer
    /// it and the handling of each reply line in <see cref="OnNewResponse"/>.
    /// </summary>
    public abstract class SicsCommand
    {
        /// <summary>
        /// Time a command waits for its last reply line unless <see cref="TimeoutMs"/> is changed.
        /// </summary>
        public const int DefaultTimeoutMs = 5000;

        private readonly ISicsClient _sicsClient;
        private readonly List<string> _responseCodes;
        private readonly StringBuilder _arguments = new StringBuilder();

        protected SicsCommand(ISicsClient sicsClient, string requestCode, string responseCode)
            : this(sicsClient, requestCode, new[] { responseCode })
        {
        }

        /// <summary>
        /// A null response code stands for the request code itself.
        /// </summary>
        protected SicsCommand(ISicsClient sicsClient, string requestCode, IEnumerable<string> responseCodes)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));
            if (string.IsNullOrEmpty(requestCode)) throw new ArgumentNullException(nameof(requestCode));

            _sicsClient = sicsClient;
            RequestCode = requestCode;
            _responseCodes = (responseCodes ?? new string[] { null }).Select(code => code ?? requestCode).Distinct().ToList();
            if (_responseCodes.Count == 0)
            {
                _responseCodes.Add(requestCode);
            }
        }

        public string RequestCode { get; }

        public IReadOnlyList<string> ResponseCodes => _responseCodes;

        public int TimeoutMs { get; set; } = DefaultTimeoutMs;

        /// <summary>
        /// The line sent to the balance, without the line end.
        /// </summary>
        public string RequestLine => RequestCode + _arguments;

        /// <summary>
        /// Appends a space and the value: strings in quotes, numbers in invariant format.
        /// </summary>
        public SicsCommand AddArgument(object value)
        {
            _arguments.Append(' ').Append(FormatArgument(value));
            return this;
        }

        /// <summary>
        /// Appends the text exactly as given, without a separator or quotes.
        /// </summary>
        public SicsCommand AddArgumentNoQuotes(string text)
        {
            _arguments.Append(text);
            return this;
        }

        /// <summary>
        /// Sends the command and waits for its last reply line. With <paramref name="wait"/> false
        /// the call returns once the line is sent. With <paramref name="ignoreErrors"/> a failed
        /// command returns normally. <paramref name="requiresLogon"/> unlocks the service command
        /// set of the connection first.
        /// </summary>
        public async Task ExecuteAsync(CancellationToken cancellationToken, bool requiresExclusiveAccess = false, bool useInterlock = false,
            bool wait = true, bool ignoreErrors = false, bool requiresLogon = false)
        {
            OnExecuting();
            try
            {
                await _sicsClient.ExecuteCommandAsync(this, cancellationToken, requiresExclusiveAccess, useInterlock, wait, requiresLogon);
            }
            catch (Exception e) when (ignoreErrors && !(e is OperationCanceledException))
            {
            }
        }

        /// <summary>
        /// Called by the client for every reply line while the command waits. Error lines ("ES",
        /// "ET", "EL") and lines of another code fail the command; a line of the request code that
        /// is not one of the response codes is taken as an interim acknowledgement ("A", "B").
        /// </summary>
        public State HandleResponse(Response response)
        {
            if (response == null) throw new ArgumentNullException(nameof(response));

            switch (response.ResponseCode)
            {
                case "ES":
                    throw new SyntaxErrorException();
                case "EL":
                    throw new LogicErrorException();
                case "ET":
                    throw new CommandFailedException(response, "Transmission error reported for " + RequestCode);
            }

            if (_responseCodes.Contains(response.ResponseCode))
            {
                return OnNewResponse(response);
            }

            if (response.ResponseCode == RequestCode && response.Data.Count > 0 &&
                (response.Data[0] == "A" || response.Data[0] == "B"))
            {
                return State.WaitForNewResponse;
            }

            throw new CommandFailedException(response, "Unexpected reply to " + RequestCode + ": " + response);
        }

        /// <summary>
        /// Processes one reply line of one of the response codes.
        /// </summary>
        protected abstract State OnNewResponse(Response response);

        /// <summary>
        /// Lets a command reset its result before it is sent again.
        /// </summary>
        protected virtual void OnExecuting()
        {
        }

        private static string FormatArgument(object value)
        {
            if (value == null)
            {
                return "\"\"";
            }

            if (value is string text)
            {
                return "\"" + text + "\"";
            }

            if (value is bool flag)
            {
                return flag ? "1" : "0";
            }

            if (value is IFormattable formattable)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }

            return value.ToString();
        }
    }
}
