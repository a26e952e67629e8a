using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Reads one value: the fields of the final "A" reply (status included, so data[0] is "A") go
    /// to the parse delegate, whose result ExecuteAsync returns.
    /// </summary>
    public class SingleReadCommand<T> : SicsCommand
    {
        private readonly Func<IReadOnlyList<string>, T> _parse;
        private T _result;

        public SingleReadCommand(ISicsClient sicsClient, Func<IReadOnlyList<string>, T> parse, string cmd, IEnumerable<string> responseCodes = null)
            : base(sicsClient, cmd, responseCodes)
        {
            if (parse == null) throw new ArgumentNullException(nameof(parse));

            _parse = parse;
        }

        public new SingleReadCommand<T> AddArgument(object value)
        {
            base.AddArgument(value);
            return this;
        }

        public new SingleReadCommand<T> AddArgumentNoQuotes(string text)
        {
            base.AddArgumentNoQuotes(text);
            return this;
        }

        /// <summary>
        /// Sends the command and returns the parsed value; with <paramref name="ignoreErrors"/> a
        /// failure returns the default value.
        /// </summary>
        public new async Task<T> ExecuteAsync(CancellationToken cancellationToken, bool requiresExclusiveAccess = false, bool useInterlock = false,
            bool wait = true, bool ignoreErrors = false, bool requiresLogon = false)
        {
            await base.ExecuteAsync(cancellationToken, requiresExclusiveAccess, useInterlock, wait, ignoreErrors, requiresLogon);
            return _result;
        }

        protected override void OnExecuting()
        {
            _result = default(T);
        }

        protected override State OnNewResponse(Response response)
        {
            if (response.Data.Count < 1)
            {
                throw new ResponseParsingException();
            }

            switch (response.Data[0])
            {
                case "A":
                    _result = _parse(response.Data);
                    return State.Finished;
                case "B":
                    return State.WaitForNewResponse;
                default:
                    throw new CommandFailedException(response, "Command " + RequestCode + " failed with status " + response.Data[0]);
            }
        }
    }
}
