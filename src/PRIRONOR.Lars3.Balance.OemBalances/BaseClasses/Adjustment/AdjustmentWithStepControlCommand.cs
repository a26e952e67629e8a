using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment
{
    /// <summary>
    /// An adjustment command whose steps the operator releases one by one. Every "A", "B" and "C"
    /// reply line goes to the callback. A "C" line means the balance waits for the operator: the
    /// exchange ends there (the SICS line is free meanwhile) and the command waits until
    /// <see cref="Continue"/> sends the continue line (the request code with "C"), after which the
    /// replies go on as before. The command is done with the "A" line. A failure line "E &lt;code&gt;"
    /// fails it with a <see cref="CommandFailedException"/> whose message is the code, any other
    /// status with the message "Command failed with status &lt;status&gt;".
    /// </summary>
    public class AdjustmentWithStepControlCommand : SicsCommand
    {
        /// <summary>The argument of the continue line.</summary>
        public const string ContinueArgument = "C";

        private readonly Action<IReadOnlyList<string>> _processNewResponse;
        private readonly object _sync = new object();
        private TaskCompletionSource<bool> _continueRequested;
        private TaskCompletionSource<bool> _stepDone;

        public AdjustmentWithStepControlCommand(ISicsClient sicsClient, Action<IReadOnlyList<string>> processNewResponse, string requestCode)
            : this(new StepControlClient(sicsClient), processNewResponse, requestCode)
        {
        }

        private AdjustmentWithStepControlCommand(StepControlClient client, Action<IReadOnlyList<string>> processNewResponse, string requestCode)
            : base(client, requestCode, (string)null)
        {
            if (processNewResponse == null) throw new ArgumentNullException(nameof(processNewResponse));

            _processNewResponse = processNewResponse;
            client.Command = this;
        }

        /// <summary>
        /// True while the balance waits for <see cref="Continue"/>.
        /// </summary>
        public bool IsWaitingToContinue
        {
            get { lock (_sync) return _continueRequested != null && !_continueRequested.Task.IsCompleted; }
        }

        /// <summary>
        /// Releases the waiting step and returns when the balance waits again or the command has
        /// ended; a failure of the balance in this step is thrown here (and ends the command with
        /// it). Without a waiting step it does nothing.
        /// </summary>
        public Task Continue()
        {
            TaskCompletionSource<bool> stepDone;
            lock (_sync)
            {
                if (_continueRequested == null || _continueRequested.Task.IsCompleted)
                {
                    return Task.FromResult(0);
                }

                stepDone = _stepDone = new TaskCompletionSource<bool>();
                _continueRequested.TrySetResult(true);
            }

            return stepDone.Task;
        }

        protected override void OnExecuting()
        {
            lock (_sync)
            {
                _continueRequested = null;
                _stepDone = null;
            }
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
                    _processNewResponse(response.Data);
                    return State.Finished;
                case "B":
                    _processNewResponse(response.Data);
                    return State.WaitForNewResponse;
                case "C":
                    lock (_sync)
                    {
                        _continueRequested = new TaskCompletionSource<bool>();
                    }
                    _processNewResponse(response.Data);
                    return State.Finished;
                case "E":
                    throw new CommandFailedException(response, response.Data.Count > 1 ? response.Data[1] : "E");
                default:
                    throw new CommandFailedException(response, "Command failed with status " + response.Data[0]);
            }
        }

        /// <summary>
        /// Runs the exchanges of the command: the request, then after each "C" line the continue
        /// line once <see cref="Continue"/> is called, until the "A" line or a failure.
        /// </summary>
        private async Task RunAsync(ISicsClient sicsClient, CancellationToken cancellationToken, bool requiresExclusiveAccess,
            bool useInterlock, bool wait, bool requiresLogon)
        {
            await sicsClient.ExecuteCommandAsync(this, cancellationToken, requiresExclusiveAccess, useInterlock, wait, requiresLogon);
            if (!wait)
            {
                return;
            }

            while (true)
            {
                TaskCompletionSource<bool> continueRequested;
                lock (_sync)
                {
                    continueRequested = _continueRequested;
                }

                if (continueRequested == null)
                {
                    return;
                }

                await continueRequested.Task.WaitAsync(cancellationToken);
                TaskCompletionSource<bool> stepDone;
                lock (_sync)
                {
                    stepDone = _stepDone;
                    _continueRequested = null;
                }

                try
                {
                    await sicsClient.ExecuteCommandAsync(new ContinueCommand(this), cancellationToken, requiresExclusiveAccess, useInterlock, true, requiresLogon);
                }
                catch (Exception e)
                {
                    stepDone?.TrySetException(e);
                    throw;
                }

                stepDone?.TrySetResult(true);
            }
        }

        /// <summary>
        /// The continue line of a waiting step; its replies are those of the command.
        /// </summary>
        private class ContinueCommand : SicsCommand
        {
            private readonly AdjustmentWithStepControlCommand _command;

            public ContinueCommand(AdjustmentWithStepControlCommand command)
                : base(new StepControlClient(null), command.RequestCode, (string)null)
            {
                _command = command;
                TimeoutMs = command.TimeoutMs;
                AddArgumentNoQuotes(" " + ContinueArgument);
            }

            protected override State OnNewResponse(Response response)
            {
                return _command.OnNewResponse(response);
            }
        }

        /// <summary>
        /// Hands the command to <see cref="RunAsync"/>, which sends it through the client the
        /// command was created with.
        /// </summary>
        private class StepControlClient : ISicsClient
        {
            private readonly ISicsClient _sicsClient;

            public StepControlClient(ISicsClient sicsClient)
            {
                _sicsClient = sicsClient;
            }

            public AdjustmentWithStepControlCommand Command { get; set; }

            public Task ExecuteCommandAsync(SicsCommand command, CancellationToken cancellationToken, bool requiresExclusiveAccess = false,
                bool useInterlock = false, bool wait = true, bool requiresLogon = false)
            {
                return Command.RunAsync(_sicsClient, cancellationToken, requiresExclusiveAccess, useInterlock, wait, requiresLogon);
            }

            public Task<T> ExecuteSingleReadCommand<T>(string command, bool requiresExclusiveAccess, CancellationToken cancellationToken)
            {
                return _sicsClient.ExecuteSingleReadCommand<T>(command, requiresExclusiveAccess, cancellationToken);
            }
        }
    }
}
