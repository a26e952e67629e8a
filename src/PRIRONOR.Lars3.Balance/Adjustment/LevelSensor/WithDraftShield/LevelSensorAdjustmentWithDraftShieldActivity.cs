/*
 * Level sensor adjustment that opens all draft shield doors after the base activation finishes and
 * closes them again on deactivation. A connector failure while opening publishes a
 * ConnectionRequiredEvent, and ends the activity only if the core reports it is disconnected. A
 * cancellation is logged and propagated, and any other failure leaves the activity in the
 * InstrumentBusy state. Closing uses the base class's cancellation token source and only logs
 * errors before the base deactivation runs.
 */
namespace PRIRONOR.Lars3.Balance.Adjustment.LevelSensor.WithDraftShield
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using BaseClasses.LevelSensor;
    using Connector;
    using Logging;
    using Properties;
    using PRIRONOR.Lars3.Record;

    public class LevelSensorAdjustmentWithDraftShieldActivity : LevelSensorAdjustmentBaseActivity
    {
        private static readonly ILogger Logger = new Logging.Logger();

        private readonly ICore _core;
        private readonly IDraftShieldDoors _draftShieldDoors;
        private readonly IEventNotifier EventNotifier;

        public override string Name { get { return Text.LevelSensorAdjustmentTitle; } }

        /// <summary>
        /// A null door controller is rejected at construction, so the later open and close calls
        /// can rely on it.
        /// </summary>
        public LevelSensorAdjustmentWithDraftShieldActivity( ICore core, IBalance balance, IBalanceModeManager modeManager, IRecordService recordService, IEventNotifier eventNotifier, IDraftShieldDoors draftShieldDoors ) : base( core, balance, modeManager, recordService, eventNotifier )
        {
            if ( draftShieldDoors == null ) {
                throw new ArgumentNullException( "draftShieldDoors" );
            }
            _core = core;
            _draftShieldDoors = draftShieldDoors;
            EventNotifier = eventNotifier;
        }

        protected override async Task OnActivatedAsync( CancellationToken cancellationToken )
        {
            // The base activation runs first, so the doors open only after it completes; if it
            // throws, no door is opened.
            await base.OnActivatedAsync( cancellationToken );

            try 
            {
                await _draftShieldDoors.Open( DraftShieldDoor.All, cancellationToken );
            }
            catch ( ConnectorException )
            {
                EventNotifier.Publish( new ConnectionRequiredEvent() );
                if ( _core.CoreState == CoreState.Disconnected ) 
                {
                    RaiseCompleted();
                }

            }
            catch ( OperationCanceledException exception ) 
            {
                Logger.Error( exception );

                // rethrow
                throw;
            } 
            catch ( Exception exception ) 
            {
                Logger.Error( exception );
                State = LevelSensorAdjustmentState.InstrumentBusy;
            }
        }

        protected override async void OnDeactivate()
        {
            try {
                await _draftShieldDoors.Close( DraftShieldDoor.All, CancellationTokenSource.Token );
            } catch ( Exception exception ) {
                Logger.Error( exception );
            }

            base.OnDeactivate();
        }
    }
}
