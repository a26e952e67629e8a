/*
 * Reads RFID parameters from a device over the SICS client with the XM0057 list read. Progress is
 * tracked in RfIdCtrlState, and RfIdStateChanged is raised on each state assignment. The string
 * read reports failure by returning an empty string, with the exception text in DeviceMessage,
 * instead of throwing; the integer read builds on it. Every read uses the token of the
 * CancellationTokenSource supplied at construction.
 */
using PRIRONOR.Lars3.Sics;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    public class RfIdCtrl : ObservableObject
    {
        private readonly ISicsClient _sicsClient;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private RfIdCtrlState _rfIdCtrlState;
        public event EventHandler? RfIdStateChanged;
        /// <summary>
        /// The setter raises RfIdStateChanged on every assignment, including repeats of the same
        /// state.
        /// </summary>
        public RfIdCtrlState RfIdCtrlState
        {
            get => _rfIdCtrlState;
            set
            {
                _rfIdCtrlState = value;
                RfIdCtrlStateChanged(this, EventArgs.Empty);
            }
        }

        public string DeviceMessage = "";
        
        public readonly int DosingModulRfIdReaderId;
        public RfIdCtrl(ISicsClient sicsClient, CancellationTokenSource cancellationTokenSource)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));
            _cancellationTokenSource = cancellationTokenSource ?? throw new ArgumentNullException(nameof(cancellationTokenSource));
            
            _sicsClient = sicsClient;
        }
        
        private void RfIdCtrlStateChanged(object? sender, EventArgs e)
        {
            RfIdStateChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Parses the string result with invariant culture and NumberStyles.Any, so "1,000" gives
        /// 1000. A failed read returns "", which does not parse and so throws
        /// ResponseParsingException.
        /// </summary>
        public async Task<int> GetRfIdIntParameter(int deviceId, RfIdParameters parameter)
        {
            if (int.TryParse(await GetRfIdStringParameter(deviceId, parameter), NumberStyles.Any, CultureInfo.InvariantCulture, out var answerInt))
            {
                return answerInt;
            }
            throw new ResponseParsingException();
        }
        
        /// <summary>
        /// Moves to Running, then to Ready on success or to Error on any exception, including
        /// cancellation and parsing errors.
        /// </summary>
        public async Task<string> GetRfIdStringParameter(int deviceId, RfIdParameters parameter)
        {
            RfIdCtrlState = RfIdCtrlState.Running;
            var answerString = "";
            try
            {
                await new ListReadCommand(_sicsClient, (data) =>
                {
                    // Exactly five fields are expected, and the fifth is the value; the arguments
                    // are the device id and the parameter's numeric value.
                    if (data.Count != 5)
                    {
                        throw new ResponseParsingException();
                    }

                    answerString = data[4];
                }, "XM0057")
                    .AddArgument(deviceId)
                    .AddArgument((int)parameter)
                    .ExecuteAsync(_cancellationTokenSource.Token);
                RfIdCtrlState = RfIdCtrlState.Ready;
                return answerString;
            }
            catch (Exception exception)
            {
                DeviceMessage = exception.Message;
                RfIdCtrlState = RfIdCtrlState.Error;
                return "";
            }
        }
    }
}
