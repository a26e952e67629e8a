using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData.Workflow
{
    /// <summary>
    /// View model of the workflow steps that modify module data; it tells when a defined module is
    /// not connected.
    /// </summary>
    public abstract class ModifyModuleDataWorkflowBaseActivityViewModel : ModifyModuleDataBaseActivityViewModel
    {
        private readonly ModifyModuleDataWorkflowBaseActivity _activity;

        /// <summary>
        /// Gets the instruction shown when a defined module is not connected.
        /// </summary>
        protected abstract string SelectedModuleNotConnectedInstruction { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyModuleDataWorkflowBaseActivityViewModel"/> class.
        /// </summary>
        protected ModifyModuleDataWorkflowBaseActivityViewModel(ModifyModuleDataWorkflowBaseActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
            _activity = activity;
        }

        /// <inheritdoc/>
        public override Instruction Instruction
        {
            get
            {
                if (_activity.SelectedModuleNotConnected)
                {
                    return new Instruction(SelectedModuleNotConnectedInstruction, InstructionCharacter.ConnectionError);
                }
                return base.Instruction;
            }
        }
    }
}
