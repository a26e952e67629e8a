using System;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DropLet.Checklist
{
    /// <summary>
    /// A class presenting the InspectionActivity in a visual way inside of the Workflow view
    /// </summary>
    /// <seealso cref="PRIRONOR.Lars3.Activity.Checklist.ChecklistActivityViewModel" />
    public class InspectionActivityViewModel : ChecklistActivityViewModel
    {
        private readonly InspectionActivity _activity;

        /// <summary>
        /// Initializes a new instance of the <see cref="InspectionActivityViewModel" /> class.
        /// </summary>
        /// <param name="activity">The related activity.</param>
        /// <exception cref="ArgumentNullException">activity cannot be null.</exception>
        public InspectionActivityViewModel(InspectionActivity activity)
            : base(activity)
        {
            // Checked after base(activity) has already run, so this guards the field assigned
            // below.
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
        }

        /// <summary>
        /// Gets the instruction.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                // Started shows the inspection instruction. ReadyToFinish and Finished both show the
                // finish instruction.
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                        return new Instruction(Text.InspectionInstruction);
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finished:
                        return new Instruction(Text.FinishInstruction);
                    default:
                        // Any state without a case throws when the instruction is read.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
