/*
 * Presents a TemperatureTestActivity. It passes the test's instruction steps through ChecklistAux,
 * picks the instruction text from the activity's state and model, and offers commands that open
 * the service manual and maintenance SOP by fixed document keys.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using System;
using System.Collections.Generic;


namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureTest
{
    public class TemperatureTestActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// Private here, unlike the adjustment view model, so subclasses cannot read the activity
        /// through this field.
        /// </summary>
        private readonly TemperatureTestActivity _activity;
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

        public TemperatureTestActivityViewModel(TemperatureTestActivity activity, IMediaManager mediaManager) : base(activity)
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
        /// Has no fail branch: a failed test choice does not change the text. Started,
        /// ReadyToFinish and Finished give the no-terminal text for HC or HE devices and the normal
        /// text otherwise; other states throw ArgumentOutOfRangeException.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finished:
                        {
                            if (_activity.IsHcOrHeModel)
                            {
                                return new Instruction(MoistureAnalyzerText.TemperatureTestInstructionNoTerminal);
                            }

                            return new Instruction(MoistureAnalyzerText.TemperatureTestInstruction);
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
        /// Asks the media manager on every read.
        /// </summary>
        public bool HasOpenServiceManual => _mediaManager.IsDocumentAvailable("ServiceManualDocumentNumber");

        private void OpenMaintenanceSop()
        {
            _mediaManager.OpenDocument("MaintenanceSopDocumentNumber");
        }

        public bool HasOpenMaintenanceSop => _mediaManager.IsDocumentAvailable("MaintenanceSopDocumentNumber");
    }
}
