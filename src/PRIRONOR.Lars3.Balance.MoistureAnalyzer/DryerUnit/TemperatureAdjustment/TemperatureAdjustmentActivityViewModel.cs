/*
 * Presents a TemperatureAdjustmentActivity. It passes the activity's instruction steps through
 * ChecklistAux and picks the instruction text from the activity's fail flag, state and model. It
 * also offers commands that open the service manual and the maintenance SOP through the media
 * manager by fixed document keys.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using System;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureAdjustment
{
    public class TemperatureAdjustmentActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// Protected so that the HE subclass can read the fail flag and state.
        /// </summary>
        protected readonly TemperatureAdjustmentActivity _activity;
        private readonly IMediaManager _mediaManager;

        public IEnumerable<IChecklistItem> ChecklistAux
        {
            get
            {
                return _activity.ChecklistAux;
            }
        }

        public DelegateCommand OpenServiceManualCommand
        {
            get;
        }

        public DelegateCommand OpenMaintenanceSopCommand
        {
            get;
        }

        public TemperatureAdjustmentActivityViewModel(TemperatureAdjustmentActivity activity, IMediaManager mediaManager) : base(activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            if (mediaManager == null)
            {
                throw new ArgumentNullException(nameof(mediaManager));
            }

            _activity = activity;
            _mediaManager = mediaManager;


            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual);
            OpenMaintenanceSopCommand = new DelegateCommand(OpenMaintenanceSop);
        }

        /// <summary>
        /// A checked fail option takes priority over the state and shows the failed text in red.
        /// Otherwise Started, ReadyToFinish and Finished all give the same text, chosen only by
        /// model: HC or HE devices get the no-terminal variant. Any other state throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                if (_activity.FailedOptionSelected)
                {
                    return new Instruction(MoistureAnalyzerText.TemperatureAdjustmentFailed, InstructionCharacter.Red);
                }

                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finished:
                        {
                            if (_activity.IsHcOrHeModel)
                            {
                                return new Instruction(MoistureAnalyzerText.TemperatureAdjustmentInstructionNoTerminal);
                            }

                            return new Instruction(MoistureAnalyzerText.TemperatureAdjustmentInstruction);
                        }

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void OpenServiceManual()
        {
            _mediaManager.OpenDocument("ServiceManualDocumentNumber");
        }

        /// <summary>
        /// Asks the media manager on every read, so the result follows document availability at
        /// that moment.
        /// </summary>
        public bool HasOpenServiceManual => _mediaManager.IsDocumentAvailable("ServiceManualDocumentNumber");

        private void OpenMaintenanceSop()
        {
            _mediaManager.OpenDocument("MaintenanceSopDocumentNumber");
        }

        public bool HasOpenMaintenanceSop => _mediaManager.IsDocumentAvailable("MaintenanceSopDocumentNumber");
    }
}
