/*
 * Linearity adjustment that, when run, switches the balance on, ensures service mode, reads a
 * device setting block and picks the linearity method from it before the base run takes over.
 * Activation only sets AwaitingStart, so nothing talks to the balance until RunAsync. Failures
 * while switching on do not stop the run, and connector failures there publish a
 * ConnectionRequiredEvent. Failures in the mode or setting steps are logged and rethrown.
 * Cancellations propagate unchanged, and other errors are wrapped with the instrument-busy text.
 */
namespace PRIRONOR.Lars3.Balance.Adjustment.Linearity.General
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;
    using PRIRONOR.Lars3.Balance.Specification;
    using PRIRONOR.Lars3.Connector;
    using Properties;

    public class GeneralLinearityAdjustmentActivity : LinearityBaseAdjustmentActivity
    {
        private readonly IXp1700Command _xp1700Setting;

        /// <summary>
        /// The setting command is required, and a null argument throws at construction.
        /// </summary>
        public GeneralLinearityAdjustmentActivity( ILinearityAdjustment adjustment, ITestSpecificationProvider testSpecificationProvider, IBuiltInWeights builtInWeights, ICore core, IBalanceModeManager balanceModeManager, PRIRONOR.Lars3.Record.IRecordService recordService, IBalance balance, IXp1700Command xp1700Setting, IEventNotifier eventNotifier ) : base( adjustment, testSpecificationProvider, builtInWeights, core, balanceModeManager, recordService, balance, eventNotifier )
        {
            if ( xp1700Setting == null ) {
                throw new ArgumentNullException( "xp1700Setting" );
            }
            _xp1700Setting = xp1700Setting;
        }

        protected override Task OnActivatedAsync( CancellationToken cancellationToken )
        {
            State = LinearityState.AwaitingStart;
            return Task.FromResult( 0 );
        }

        protected override async Task RunAsync( CancellationToken cancellationToken ) 
        {
            State = LinearityState.SettingsConfirmed;

            try {
                await Balance.SwitchBalanceOnAsync( CancellationTokenSource.Token );
            } catch ( ConnectorException ) {
                EventNotifier.Publish( new ConnectionRequiredEvent() );
            } catch ( Exception ) {
            }

            try {
                // The mode manager's callback sets the UI state: InManualMode shows
                // BalanceSwitchingOn, and any other state shows BalanceSwitchedOn.
                await BalanceModeManager.EnsureModeAsync( BalanceMode.Service, state => State = state == BalanceModeManagerState.InManualMode ? LinearityState.BalanceSwitchingOn : LinearityState.BalanceSwitchedOn, cancellationToken );

                await _xp1700Setting.GetXp1700SettingBlock7( cancellationToken );

                // A setting of 0 selects five-point external, 1 selects three-point external and 2
                // selects three-point internal. Any other value, such as 5, falls back to
                // three-point external.
                switch ( _xp1700Setting.Block7Setting ) {
                    case 0: SelectedMethod = LinearityMethod.FivePointExternal;
                        break;
                    case 1: SelectedMethod = LinearityMethod.ThreePointExternal;
                        break;
                    case 2: SelectedMethod = LinearityMethod.ThreePointInternal;
                        break;
                    default: SelectedMethod = LinearityMethod.ThreePointExternal;
                        break;
                }
            } catch ( OperationCanceledException exception ) {
                Logger.Error( exception );

                // rethrow
                throw;
            } catch ( Exception exception ) {
                Logger.Error( exception );
                throw new Exception( Text.InstrumentBusyInstruction, exception );
            }

            // This point is reached only when the method was chosen without error, so the base run
            // always starts with a SelectedMethod set above.
            await base.RunAsync( cancellationToken );
        }
    }
}
