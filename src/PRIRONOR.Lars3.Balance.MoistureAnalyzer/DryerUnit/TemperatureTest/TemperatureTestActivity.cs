/*
 * Runs the dryer temperature test as a checklist built the same way as the adjustment. Six
 * instruction steps without options are exposed through ChecklistAux, and one result item with
 * pass and fail options is exposed as Checklist; OnReset builds both. The constructor flags HC and
 * HE models from the device name so the view model can choose the instruction text. This activity
 * does not watch the fail option, so a failed choice reaches only the record, through
 * AppendChecklistTable, while AppendRemarks adds the remark.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Record;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;


namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureTest
{
    public class TemperatureTestActivity : ChecklistActivity
    {
        /// <summary>
        /// Rebuilt from CreateSteps on every reset, and null until the first OnReset.
        /// </summary>
        private ChecklistItem[] _instructionItems;
        /// <summary>
        /// Created on the first OnReset and reused after that; later resets only uncheck its
        /// options.
        /// </summary>
        private ChecklistItem[] _resultItems;

        public override string Name => MoistureAnalyzerText.TemperatureTestActivityTitle;

        public IEnumerable<IChecklistItem> ChecklistAux => _instructionItems;

        /// <summary>
        /// A new array of unchecked items on every read; steps D and F point to the test menu and
        /// test start instead of the adjustment ones.
        /// </summary>
        protected virtual ChecklistItem[] CreateSteps => new[]
        {
            new ChecklistItem("A)", "RemoveSamplePanHolder", "MoistureAnalyzer:RemoveSamplePanHolder", new IChecklistItemOption[0], true),
            new ChecklistItem("B)", "EnsureCleanTempCalibKitContacts", "MoistureAnalyzer:EnsureCleanTempCalibKitContacts", new IChecklistItemOption[0], true),
            new ChecklistItem("C)", "InstallTemperatureKit", "MoistureAnalyzer:InstallTemperatureKit", new IChecklistItemOption[0], true),
            new ChecklistItem("D)", "OpenTemperatureTestMenuInTerminal", "MoistureAnalyzer:OpenTemperatureTestMenuInTerminal", new IChecklistItemOption[0], true),
            new ChecklistItem("E)", "FollowInstructionInTerminal", "MoistureAnalyzer:FollowInstructionInTerminal", new IChecklistItemOption[0], true),
            new ChecklistItem("F)", "StartTemperatureTest", "MoistureAnalyzer:StartTemperatureTest", new IChecklistItemOption[0], true),
        };

        public override IEnumerable<IChecklistItem> Checklist => _resultItems;

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        /// <summary>
        /// New option objects on each call, so no two users share check state.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed},
            };
        }

        public bool IsHcOrHeModel
        {
            get;
            private set;
        }

        public TemperatureTestActivity(IRecordService recordService, ICore core) : base(ChecklistActivityState.Started, recordService)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            // For example, "HE7" sets the flag, while a name not starting with HC or HE leaves it
            // false.
            if (core.Context.DeviceInfo.Name.StartsWith("HC") || core.Context.DeviceInfo.Name.StartsWith("HE"))
            {
                IsHcOrHeModel = true;
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
        }


        protected override void OnReset()
        {
            _instructionItems = CreateSteps;

            // Keeping the same item objects lets existing holders of Checklist see the cleared
            // checks.
            if (_resultItems == null)
            {
                _resultItems = new[]
                {
                    new ChecklistItem("A)", "TemperatureTestResult", "MoistureAnalyzer:TemperatureTestResult",CreateOptions(),true),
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

            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            foreach (var item in Checklist)
            {
                if (item.Options.Any())
                {
                    // First throws InvalidOperationException if no option is checked, so a pass or
                    // fail choice is required before recording.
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
