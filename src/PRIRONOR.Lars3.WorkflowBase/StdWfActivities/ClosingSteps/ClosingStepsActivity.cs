/*
 * Closing-steps checklist activity whose name, items and options all come from a
 * ClosingStepsConfiguration. It starts in the Started state with a default configuration.
 * SetConfiguration swaps in a caller's configuration, announces that Checklist changed, and can
 * request a device unload. OnReset puts the current configuration back to its defaults.
 */
using System.Threading;
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingSteps
{
    public class ClosingStepsActivity : ChecklistActivity
    {
        private ClosingStepsConfiguration _configuration;
        private ICore _core;

        public override string Name => _configuration.Name;

        public override IEnumerable<IChecklistItem> Checklist => _configuration.Items;

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => _configuration.ChecklistOptions;

        public ClosingStepsActivity(ICore core,IRecordService recordService) : base(ChecklistActivityState.Started,recordService)
        {          
            _configuration = new ClosingStepsConfiguration();
            _core = core;
        }

        protected override void OnReset()
        {
            _configuration.resetToDefault();
            base.OnReset();
        }

        public override bool SetConfiguration(object configuration)
        {
            if (configuration is ClosingStepsConfiguration workflowConfiguration)
            {
                // The reference is kept, not copied, so a later OnReset resets the caller's own
                // object in place.
                _configuration = workflowConfiguration;
                RaisePropertyChanged(nameof(Checklist));
                if(_configuration.disconnectDeviceWhenStartActivity)
                {
                    // This runs only when the new configuration asks for it. The unload task is
                    // not awaited, so true is returned without waiting for the unload to finish.
                    _core.UnloadDeviceAsync(CancellationToken.None);
                }
                return true;
            }
            return false;
        }

        public override object GetConfiguration()
        {
            return _configuration;
        }
    }
}
