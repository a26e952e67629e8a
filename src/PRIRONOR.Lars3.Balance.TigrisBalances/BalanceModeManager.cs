using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
	public class BalanceModeManager : ObservableObject, IBalanceModeManager, ISharedExtension
	{
		private readonly IBalance _balance;

		public BalanceModeManager(IBalance balance)
		{
			if (balance == null) throw new ArgumentNullException("balance");
			_balance = balance;
		}

		/// <summary>
		/// Does nothing when the device is already in the requested mode.
		/// </summary>
		public async Task EnsureModeAsync(BalanceMode mode, Action<BalanceModeManagerState> stateHandler, CancellationToken cancellationToken)
		{
			var actual = await _balance.GetBalanceModeAsync(cancellationToken);
			if (actual == mode)
			{
				return;
			}

			if (mode == BalanceMode.ServiceMode)
			{
				try
				{
					stateHandler(BalanceModeManagerState.SwitchingBestModelActivation);
					await _balance.SetBalanceModeAsync(mode, cancellationToken, true);
				}
				catch (SyntaxErrorException)
				{
					// BestModell Aktivierung kann je nach Größe der Waage einige Zeit dauern
					// Bei diesem Fehler wurde der Befehl korrekt interpretiert, aber anscheinend ist waehrend der aktivierung von XP600,1
					// die Waage nicht in der Lage den Command-Interpreter zu bedienen.
					// Warten bis XP600 wieder direkt gelesen werden kann.
					stateHandler(BalanceModeManagerState.BestModelActivation);
					// Polls every 500 ms until the mode reads back as requested. Parse errors
					// while the device is busy are ignored, but other exceptions end the wait. On
					// cancellation the loop stops, and the next delay then throws.
					do
					{
						await Task.Delay(500, cancellationToken);
						try
						{
							actual = await _balance.GetBalanceModeAsync(cancellationToken);
						}
						catch (ResponseParsingException)
						{
							//ignore exception
						}
					} while (actual != mode && !cancellationToken.IsCancellationRequested);
				}

				// After switching to service mode, waits a further 5 s before returning.
				await Task.Delay(5 * 1000, cancellationToken);
			}
			else
			{
				stateHandler(BalanceModeManagerState.SwitchingBestModelActivation);
				await _balance.SetBalanceModeAsync(mode, cancellationToken, true);
			}
		}

        /// <summary>
        /// Retries without limit on connector errors. It disconnects first only when the core is in
        /// the error state. The reconnect is given no token so that it cannot be cut short, and
        /// after it the method waits 5 s before trying again.
        /// </summary>
        public virtual async Task EnsureModeAsync(ICore core, BalanceMode mode, Action<BalanceModeManagerState> stateHandler, CancellationToken cancellationToken)
		{
			while (true)
			{
				try
				{
					await EnsureModeAsync(mode, stateHandler, cancellationToken);
					break;
				}
				catch (Connector.ConnectorException)
				{
					if (core.CoreState == CoreState.Error) await core.DisconnectAsync(cancellationToken);
					await core.ReconnectAsync(CancellationToken.None);
					await Task.Delay(5 * 1000, cancellationToken);
				}
			}
		}
	}
}
