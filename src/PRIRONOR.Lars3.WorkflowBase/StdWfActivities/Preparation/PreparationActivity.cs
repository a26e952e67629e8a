/*
 * A checklist step whose name, titles, media document number, checklist items, options and
 * instruction all read through to a single configuration object held by the activity. The
 * constructor installs a default configuration; SetConfiguration swaps in a new one only when it
 * is given a PreparationConfiguration, and GetConfiguration hands back whichever object is
 * currently held.
 */
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.Preparation {
    public class PreparationActivity : StdChecklistReportActivity.ChecklistReportActivity {
        /// <summary>
        /// Not null after construction, because the constructor assigns it and SetConfiguration
        /// only assigns a value that matched the type pattern, which null never does.
        /// </summary>
        private PreparationConfiguration _configuration;

        public override string Name => _configuration.Name;

        public string InstructionsTitle => _configuration.InstructionsTitle;

        public string MediaInstructionTitle => _configuration.MediaInstructionTitle;

        public string MediaDocumentNumber => _configuration.MediaDocumentNumber;

        public override IEnumerable<IChecklistItem> Checklist => _configuration.Items;

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => _configuration.ChecklistOptions;

        /// <summary>
        /// The step starts Started with a fresh default configuration until SetConfiguration replaces
        /// it.
        /// </summary>
        public PreparationActivity(IRecordService recordService) : base(ChecklistActivityState.Started, recordService) {
            _configuration = new PreparationConfiguration();
        }

        public override bool SetConfiguration(object configuration) {
            // A null or any other type fails this pattern, so the current configuration stays in
            // place and false is returned.
            if (configuration is PreparationConfiguration preparationConfiguration) {
                _configuration = preparationConfiguration;
                // Change notification is raised for Checklist so that bindings on the checklist
                // items read the new configuration's items.
                RaisePropertyChanged(nameof(Checklist));
                return true;
            }

            return false;
        }

        public override object GetConfiguration()
        {
            return _configuration;
        }
        
        /// <summary>
        /// Only the Started, ReadyToFinish and Finished states are handled, and all three return the
        /// same configured instruction. Any other state throws ArgumentOutOfRangeException.
        /// </summary>
        public virtual Instruction Instruction() {
            switch (State) {
                case ChecklistActivityState.Started:
                case ChecklistActivityState.ReadyToFinish:
                case ChecklistActivityState.Finished:
                    return _configuration.PreparationInstruction;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
