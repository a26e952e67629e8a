using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Test.Burette;
using PRIRONOR.Calralio.Habitat;
using PRIRONOR.Calralio.Style.Controls;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.Test.Burette.Workflow
{
    /// <summary>
    /// Adds nothing to the base view model. It exists so the view model can be bound to the
    /// workflow activity type.
    /// </summary>
    public class BuretteWorkflowTestActivityViewModel : BuretteTestBaseActivityViewModel
    {
        public BuretteWorkflowTestActivityViewModel(BuretteWorkflowTestActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        { }
    }
}
