/*
 * A mode manager that also raises property-change notifications and adds a mode switch that takes
 * an explicit core and reports progress through a state callback.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
	using System;
	using System.ComponentModel;
	using System.Threading;
	using System.Threading.Tasks;

	public interface IBalanceModeManager : PRIRONOR.Lars3.Balance.IBalanceModeManager, INotifyPropertyChanged
	{
		Task EnsureModeAsync(ICore core, BalanceMode mode, Action<BalanceModeManagerState> stateHandler, CancellationToken cancellationToken);
	}
}
