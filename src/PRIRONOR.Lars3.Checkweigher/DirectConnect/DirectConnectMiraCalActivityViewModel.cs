/*
 * Adapts the balance MiraCal view model to the checkweigher: the measurement unit, readability and
 * level rows are always hidden. The user may proceed in every activity state except
 * RestartPending. All other behaviour comes from the base view model, which receives the
 * checkweigher activity.
 */
using PRIRONOR.Lars3.Balance.DirectConnect;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Checkweigher.DirectConnect
{
    public class DirectConnectMiraCalActivityViewModel : Balance.DirectConnect.DirectConnectMiraCalActivityViewModel
    {
        #region Properties
        public override bool MeasurementUnitStatusVisible { get { return false; } }
        public override bool ReadabilityStatusVisible { get { return false; } }
        public override bool LevelStatusVisible { get { return false; } }
        #endregion

        #region Constructors
        public DirectConnectMiraCalActivityViewModel(DirectConnectMiraCalActivity activity) : base(activity)
        {
        }
        #endregion

        #region BaseActivityViewModelOverrides

        public override bool CanProceed()
        {
            if (_activity.State == DirectConnectMiraCalState.RestartPending)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
