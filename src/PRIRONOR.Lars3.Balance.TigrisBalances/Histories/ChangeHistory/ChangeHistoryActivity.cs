/*
 * Reads the balance's change history through the provider when the activity starts, ending quietly
 * on cancellation and turning connector failures and other errors into new exceptions for callers.
 */
using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.History;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Histories.ChangeHistory
{
	public class ChangeHistoryActivity : PRIRONOR.Lars3.Balance.History.ChangeHistoryActivity
	{
		public ChangeHistoryActivity(ChangeHistoryProvider historyProvider, IBalanceModeManager modeManager, IBalance balance, ICore core, IEventNotifier eventNotifier)
			: base((IChangeHistoryProvider)historyProvider, modeManager, balance, core, eventNotifier)
		{
		}

		public override async Task Start()
		{
			try
			{
				// The state is set before the read begins, so it stays UpToDate even when the read
				// fails or is cancelled.
				this.State = ChangeHistoryState.UpToDate;
				try
				{
					this.CurrentTask = _historyProvider.ReadHistoryAsync(CancellationTokenSource.Token);
					await this.CurrentTask;
				}
				catch (OperationCanceledException)
				{
				}
			}
			catch (ConnectorException)
			{
				// A connector failure surfaces as a request for a connection, and the original
				// exception is not kept.
				throw new ConnectionRequiredException();
			}
			catch (Exception e)
			{
				throw new Exception(PRIRONOR.Lars3.Balance.Properties.Text.InstrumentBusyInstruction, e);
			}
		}
	}
}
