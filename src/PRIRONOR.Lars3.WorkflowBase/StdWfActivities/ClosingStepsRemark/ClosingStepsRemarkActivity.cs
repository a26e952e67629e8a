/*
 * A closing-steps checklist whose name, titles, items, options, media document number and
 * instruction all come from a ClosingStepsRemarkConfiguration. It starts with a default
 * configuration. SetConfiguration can replace it with another instance and, if that instance asks,
 * begins unloading the device. ClosingStepsRemarkActivityViewModel reads the titles, document
 * number and instruction from here.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;
using System;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark
{
    public class ClosingStepsRemarkActivity : ChecklistActivity
    {
        /// <summary>
        /// Replaced as a whole by SetConfiguration; the properties read it on each access, so they
        /// follow the latest instance.
        /// </summary>
        private ClosingStepsRemarkConfiguration _configuration;
        /// <summary>
        /// Used only to unload the device when the applied configuration asks for it.
        /// </summary>
        private ICore _core;

        public override string Name
        {
            get { return _configuration.Name; }
        }

        public string InstructionsTitle
        {
            get { return _configuration.InstructionsTitle; }
        }

        public string MediaInstructionTitle
        {
            get { return _configuration.MediaInstructionTitle; }
        }

        public string MediaDocumentNumber
        {
            get { return _configuration.MediaDocumentNumber; }
        }

        #region ChecklistBase

        public override IEnumerable<IChecklistItem> Checklist
        {
            get { return _configuration.Items; }
        }

        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return _configuration.ChecklistOptions; }
        }

        #endregion

        /// <summary>
        /// The activity starts in the Started state, so the checklist is shown at once without a start
        /// step.
        /// </summary>
        public ClosingStepsRemarkActivity(ICore core, IRecordService recordService)
            : base(ChecklistActivityState.Started, recordService)
        {
            _configuration = new ClosingStepsRemarkConfiguration();
            _core = core;
        }

        public override bool SetConfiguration(object configuration)
        {
            // Any other type, including null, returns false and keeps the current configuration.
            var conf = configuration as ClosingStepsRemarkConfiguration;
            if (conf != null)
            {
                _configuration = conf;
                // Only Checklist is announced; Name and the titles may change too but raise no
                // notification here.
                RaisePropertyChanged(nameof(Checklist));
                if (_configuration.disconnectDeviceWhenStartActivity)
                {
                    // The unload task is started and not awaited, so SetConfiguration can return
                    // true before unloading finishes.
                    _core.UnloadDeviceAsync(System.Threading.CancellationToken.None);
                }
                return true;
            }
            return false;
        }

        public override object GetConfiguration()
        {
            return _configuration;
        }

        public virtual Instruction Instruction()
        {
            // Any state outside Started, ReadyToFinish and Finished throws instead of returning an instruction.
            switch (State)
            {
                case ChecklistActivityState.Started:
                case ChecklistActivityState.ReadyToFinish:
                case ChecklistActivityState.Finished:
                    return _configuration.ClosingStepsInstruction;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
