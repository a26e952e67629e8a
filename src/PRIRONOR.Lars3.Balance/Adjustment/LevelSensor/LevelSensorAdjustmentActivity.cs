/*
 * Level sensor adjustment activity that adds only a localized title to its base class. The
 * constructor passes every service straight to the base.
 */
namespace PRIRONOR.Lars3.Balance.Adjustment.LevelSensor
{
    using BaseClasses.LevelSensor;
    using Properties;
    using PRIRONOR.Lars3.Record;

    public class LevelSensorAdjustmentActivity : LevelSensorAdjustmentBaseActivity
    {
        public override string Name { get { return Text.LevelSensorAdjustmentTitle; } }

        public LevelSensorAdjustmentActivity( ICore core, IBalance balance, IBalanceModeManager modeManager, IRecordService recordService, IEventNotifier eventNotifier ) : base( core, balance, modeManager, recordService, eventNotifier )
        {
        }
    }
}
