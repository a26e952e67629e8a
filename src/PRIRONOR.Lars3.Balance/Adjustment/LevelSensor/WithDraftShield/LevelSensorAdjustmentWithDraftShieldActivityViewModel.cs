/*
 * View model for the draft shield level sensor adjustment. It ties the base view model to this
 * activity type and the event notifier without adding behaviour.
 */
namespace PRIRONOR.Lars3.Balance.Adjustment.LevelSensor.WithDraftShield
{
    using BaseClasses.LevelSensor;

    public class LevelSensorAdjustmentWithDraftShieldActivityViewModel : LevelSensorAdjustmentBaseActivityViewModel
    {
        public LevelSensorAdjustmentWithDraftShieldActivityViewModel( LevelSensorAdjustmentWithDraftShieldActivity activity, IEventNotifier eventNotifier ) : base( activity, eventNotifier)
        {
        }
    }
}
