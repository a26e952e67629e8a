/*
 * Adds the final steps after a type-data load to the shared loader: it stops the balance display
 * tool and sends the "XP0400" status command over SICS. On a connector failure, it reconnects the
 * core and restarts the display tool; any other failure is ignored.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.OemBalances.TypeData
{
    public class TypeDataLoader : TypeDataBaseLoader, ISharedExtension
    {
        private readonly ICore _core;

        public TypeDataLoader(
            [NotNull] ISicsClient sicsClient,
            [NotNull] ITypeDataStore typeDataStore,
            [NotNull] ICore core
        ) : base(sicsClient, typeDataStore)
        {
            if (core == null)
                throw new ArgumentNullException(nameof(core));

            _core = core;
        }

        protected override async Task LoadEndSteps(CancellationToken cancellationToken)
        {
            try
            {
                _core.StopTool(typeof(BalanceDisplay.BalanceDisplay).FullName);

                await new StatusCommand(SicsClient, "XP0400").ExecuteAsync(cancellationToken);
            }
            catch (ConnectorException)
            {
                // The core is disconnected only while it is Ready, then reconnected with
                // CancellationToken.None, so the caller's cancellation cannot cut the recovery
                // short.
                if (_core.CoreState == CoreState.Ready)
                    await _core.DisconnectAsync(cancellationToken);

                await _core.ReconnectAsync(CancellationToken.None);

                await _core.StartToolAsync(typeof(BalanceDisplay.BalanceDisplay).FullName);
            }
            catch
            {
                // ignored
            }
        }
    }
}
