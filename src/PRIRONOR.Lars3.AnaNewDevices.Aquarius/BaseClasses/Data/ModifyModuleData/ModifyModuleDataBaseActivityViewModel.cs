using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData
{
    /// <summary>
    /// View model of the activities that modify data of the modules of one type; when no module of
    /// the type is connected it shows <see cref="NoModuleInstruction"/>.
    /// </summary>
    public abstract class ModifyModuleDataBaseActivityViewModel : ModifyMultipleDataActivityViewModel
    {
        private readonly ModifyModuleDataBaseActivity _activity;

        /// <summary>
        /// Gets the instruction shown when no module of the type is connected.
        /// </summary>
        protected abstract string NoModuleInstruction { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyModuleDataBaseActivityViewModel"/> class.
        /// </summary>
        protected ModifyModuleDataBaseActivityViewModel(ModifyModuleDataBaseActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
            _activity = activity;
        }

        /// <summary>
        /// The no-module instruction while no module of the type is found; the instructions of the
        /// modify data steps otherwise.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                if (_activity.NoModuleError)
                {
                    return new Instruction(NoModuleInstruction, InstructionCharacter.ConnectionError);
                }
                return base.Instruction;
            }
        }
    }
}
