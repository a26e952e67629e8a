using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.DaVinci.MCP
{
    /// <summary>
    /// Moves the sample changer of the MCP device through the balance's commands, like the Quantos
    /// sample changer (MotorDevicesCtrl.FetchVial): XM0055 with a position turns the changer there,
    /// XM0055 alone reads the position it stands at. Each move reports Running, then Ready or Error
    /// (with the cause in DeviceMessage) through McpDeviceStateChanged.
    /// </summary>
    public class McpDeviceCtrl : ObservableObject, IUniqueExtension
    {
        private readonly ISicsClient _sicsClient;
        private McpDeviceCtrlState _mcpDeviceCtrlState = McpDeviceCtrlState.Ready;

        public McpDeviceCtrl(ISicsClient sicsClient)
        {
            if (sicsClient == null) throw new ArgumentNullException("sicsClient");

            _sicsClient = sicsClient;
            McpDeviceCtrlCancellationTokenSource = new CancellationTokenSource();
        }

        public event EventHandler McpDeviceStateChanged;

        /// <summary>
        /// Cancels the moves; the activity sets its own source so that cancelling it stops the changer.
        /// </summary>
        public CancellationTokenSource McpDeviceCtrlCancellationTokenSource { get; set; }

        /// <summary>
        /// Every assignment raises McpDeviceStateChanged.
        /// </summary>
        public McpDeviceCtrlState McpDeviceCtrlState
        {
            get { return _mcpDeviceCtrlState; }
            private set
            {
                _mcpDeviceCtrlState = value;
                McpDeviceStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string DeviceMessage { get; private set; } = "";

        /// <summary>
        /// Turns the changer to <paramref name="pos"/>; with <paramref name="next"/> to the position
        /// after the one it stands at (pos is then not used).
        /// </summary>
        public async Task MoveToPos(int pos, bool next = false)
        {
            McpDeviceCtrlState = McpDeviceCtrlState.Running;

            try
            {
                var token = McpDeviceCtrlCancellationTokenSource.Token;
                if (next)
                {
                    pos = await new SingleIntReadCommand(_sicsClient, "XM0055").ExecuteAsync(token) + 1;
                }

                await new StatusCommand(_sicsClient, "XM0055")
                {
                    TimeoutMs = 60000
                }
                .AddArgument(pos)
                .ExecuteAsync(token);

                McpDeviceCtrlState = McpDeviceCtrlState.Ready;
                return;
            }
            catch (Exception e)
            {
                DeviceMessage = e.Message;
            }

            McpDeviceCtrlState = McpDeviceCtrlState.Error;
        }
    }
}
