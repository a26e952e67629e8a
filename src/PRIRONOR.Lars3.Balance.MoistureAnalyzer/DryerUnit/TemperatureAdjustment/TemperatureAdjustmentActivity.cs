/*
 * Runs the dryer temperature adjustment as a checklist with two lists. Six instruction steps
 * without options are exposed through ChecklistAux, and one result item whose pass or fail option
 * the user checks is exposed as Checklist. OnReset builds both lists, and the constructor records
 * from the device name whether the model is HC or HE so that views can pick the matching
 * instruction text. Whenever a checklist item property changes, the fail option's check state is
 * copied into FailedOptionSelected and a State change is raised. When the result is recorded, each
 * result item's checked option is written as a parameter, and the remark is written separately.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Record;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureAdjustment
{
    public class TemperatureAdjustmentActivity : ChecklistActivity
    {
        /// <summary>
        /// Rebuilt from CreateSteps on every reset, and null until the first OnReset.
        /// </summary>
        private ChecklistItem[] _instructionItems;
        /// <summary>
        /// Created once on the first OnReset and reused after that; later resets only clear its
        /// checks.
        /// </summary>
        private ChecklistItem[] _resultItems;

        public override string Name => MoistureAnalyzerText.TemperatureAdjustmentActivityTitle;

        public IEnumerable<IChecklistItem> ChecklistAux => _instructionItems;

        /// <summary>
        /// Returns a new array of new items on every read, so each reset gets unchecked steps; a
        /// subclass can replace the steps by overriding this.
        /// </summary>
        protected virtual ChecklistItem[] CreateSteps => new[]
        {
            new ChecklistItem("A)", "RemoveSamplePanHolder", "MoistureAnalyzer:RemoveSamplePanHolder", new IChecklistItemOption[0], true),
            new ChecklistItem("B)", "EnsureCleanTempCalibKitContacts", "MoistureAnalyzer:EnsureCleanTempCalibKitContacts", new IChecklistItemOption[0], true),
            new ChecklistItem("C)", "InstallTemperatureKit", "MoistureAnalyzer:InstallTemperatureKit", new IChecklistItemOption[0], true),
            new ChecklistItem("D)", "OpenTemperatureAdjustmentMenuInTerminal", "MoistureAnalyzer:OpenTemperatureAdjustmentMenuInTerminal", new IChecklistItemOption[0], true),
            new ChecklistItem("E)", "FollowInstructionInTerminal", "MoistureAnalyzer:FollowInstructionInTerminal", new IChecklistItemOption[0], true),
            new ChecklistItem("F)", "StartTemperatureAdjustment", "MoistureAnalyzer:StartTemperatureAdjustment", new IChecklistItemOption[0], true),
        };

        public override IEnumerable<IChecklistItem> Checklist => _resultItems;

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        /// <summary>
        /// Each call builds new option objects, so the result item and ChecklistOptions never share
        /// check state.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed},
            };
        }

        public bool FailedOptionSelected { get; private set; }

        public bool IsHcOrHeModel
        {
            get;
            private set;
        }

        public TemperatureAdjustmentActivity(IRecordService recordService, ICore core) : base(ChecklistActivityState.Started, recordService)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            // A device named "HC12" or "HE7", for example, sets this flag; any other name leaves
            // it false, and nothing changes it after construction.
            if (core.Context.DeviceInfo.Name.StartsWith("HC") || core.Context.DeviceInfo.Name.StartsWith("HE"))
            {
                IsHcOrHeModel = true;
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var item in Checklist)
            {
                foreach (var option in item.Options)
                {
                    // Only the fail option is tracked. Raising State notifies listeners that
                    // follow State, such as the HE view model, even when the state value itself
                    // has not changed, so they can re-read the instruction.
                    if (option.NameKey == "Balance:ChecklistResultFail")
                    {
                        FailedOptionSelected = option.IsChecked;
                        RaisePropertyChanged(nameof(State));
                    }
                }
            }

            base.Item_PropertyChanged(sender, e);
        }

        protected override void OnReset()
        {
            _instructionItems = CreateSteps;

            // Reusing the same result item objects means anything already holding Checklist sees
            // the cleared options instead of a stale list.
            if (_resultItems == null)
            {
                _resultItems = new[]
                {
                    new ChecklistItem("A)", "TemperatureAdjustmentResult", "MoistureAnalyzer:TemperatureAdjustmentResult",CreateOptions(),true),
                };
            }
            else
            {
                foreach (var checklistItem in _resultItems)
                {
                    foreach (var checklistItemOption in checklistItem.Options)
                    {
                        checklistItemOption.IsChecked = false;
                    }
                }
            }

            // Both lists are assigned before the base reset runs.
            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            foreach (var item in Checklist)
            {
                if (item.Options.Any())
                {
                    // First throws InvalidOperationException when none of the item's options is
                    // checked, so a pass or fail choice must exist before the result is recorded;
                    // the value is the checked option's NameKey.
                    formattedResult.AppendParameter(new TranslatableParameter { Key = item.TextKey, Value = item.Options.First(option => option.IsChecked).NameKey });
                }
            }
        }

        protected override void AppendRemarks(FormattedResult formattedResult)
        {
            formattedResult.AppendParameter(new Parameter { Key = "Base:RemarksTitle", Value = Remark });
        }
    }
}
