/*
 * View model for the preventive-maintenance preparation step; it adds nothing and hands the
 * activity to PreparationActivityViewModel, which supplies the instructions.
 */
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Preparation
{
    public class PmPreparationActivityViewModel : PreparationActivityViewModel
    {
        #region PmPreparationActivityViewModel
        public PmPreparationActivityViewModel(PmPreparationActivity activity) : base(activity)
        { }

        #endregion

    }
}
