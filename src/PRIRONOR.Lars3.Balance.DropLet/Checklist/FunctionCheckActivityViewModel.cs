/*
 * Presents a FunctionCheckActivity in the workflow view. The instruction text follows the
 * activity's current state, and LinkCommand opens a reference document through the media manager.
 * The same activity object goes to the base view model and is also kept here with its concrete
 * type.
 */
using System;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.DropLet.Checklist
{
    /// <summary>
    /// The FunctionCheckActivityViewModel class.
    /// </summary>
    public class FunctionCheckActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// Kept with its concrete type so that Instruction can read State.
        /// </summary>
        private readonly FunctionCheckActivity _activity;
        private readonly IMediaManager _mediaManager;

        /// <summary>
        /// Built without a can-execute delegate, so the command is always enabled and runs Link.
        /// </summary>
        public DelegateCommand LinkCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionCheckActivityViewModel" /> class.
        /// </summary>
        /// <param name="activity">The related activity.</param>
        /// <param name="mediaManager">The media manager.</param>
        public FunctionCheckActivityViewModel(FunctionCheckActivity activity, IMediaManager mediaManager)
            : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            LinkCommand = new DelegateCommand(Link);
        }

        /// <summary>
        /// Gets the instruction.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                // Started maps to the functional-check instruction, and ReadyToFinish and Finished
                // share the finish instruction. Any other state value throws, so a new
                // ChecklistActivityState member needs a case here.
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                        return new Instruction(Text.FunctionalCheckInstruction);
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finished:
                        return new Instruction(Text.FinishInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void Link()
        {
            // Opens the document by this fixed key. The constructor does not null-check the media
            // manager, so a null one fails only here, on first use of the command.
            _mediaManager.OpenDocument("ReverenceManualDocumentNumber");
        }
    }
}
