/*
 * View model for the plain level sensor adjustment. It ties the base view model to this activity
 * type and the event notifier without adding behaviour.
 */
namespace PRIRONOR.Lars3.Balance.Adjustment.LevelSensor
{
    using BaseClasses.LevelSensor;

    public class LevelSensorAdjustmentActivityViewModel : LevelSensorAdjustmentBaseActivityViewModel
    {
        public LevelSensorAdjustmentActivityViewModel( LevelSensorAdjustmentActivity activity, IEventNotifier eventNotifier ) : base( activity , eventNotifier)
        {
        }
    }
}
