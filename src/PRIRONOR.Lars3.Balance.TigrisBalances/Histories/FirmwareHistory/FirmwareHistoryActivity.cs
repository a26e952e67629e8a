/*
 * Reads the firmware history when the activity is activated and logs every failure; connector,
 * invalid-operation and cancellation exceptions are rethrown unchanged, while any other exception
 * is wrapped with the instrument-busy message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.History;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Histories.FirmwareHistory
{
	public class FirmwareHistoryActivity : PRIRONOR.Lars3.Balance.History.FirmwareHistoryActivity
	{
		private static readonly ILogger Logger = new PRIRONOR.Lars3.Logging.Logger();

		public FirmwareHistoryActivity(FirmwareHistoryProvider historyProvider, ICore core)
			: base(historyProvider, core)
		{
		}

		protected override async Task OnActivateAsync(CancellationToken cancellationToken)
		{
			try
			{
				await base.HistoryProvider.ReadHistoryAsync(cancellationToken);
			}
			catch (ConnectorException e)
			{
				Logger.Error(e);
				// A bare throw keeps the original exception and its stack trace for callers.
				throw;
			}
			catch (InvalidOperationException e)
			{
				Logger.Error(e);
				throw;
			}
			catch (OperationCanceledException e)
			{
				Logger.Error(e);
				throw;
			}
			catch (Exception e)
			{
				Logger.Error(e);
				// The original exception becomes the inner exception, so the cause is still
				// visible behind the generic message.
				throw new Exception(Text.InstrumentBusyInstruction,e);
			}
		}
	}
}
