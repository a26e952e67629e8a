/*
 * View model for the burette test screen; it adds nothing to BuretteTestBaseActivityViewModel and
 * only fixes the activity type to BuretteTestActivity, so no other activity can be bound.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Burette;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette
{
    public class BuretteTestActivityViewModel : BuretteTestBaseActivityViewModel
    {
        public BuretteTestActivityViewModel(BuretteTestActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        { }
    }
}
