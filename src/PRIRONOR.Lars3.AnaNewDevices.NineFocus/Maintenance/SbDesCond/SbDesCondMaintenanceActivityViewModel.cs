/*
 * Drives the SbDes conductivity maintenance checklist step. Its commands start the conductivity
 * and NTC30k jobs on the activity, and it exposes the module and tool-file lists with their
 * selected indices. The instruction text comes from the activity's running and checklist state.
 * Commands are disabled while a test runs, and any PropertyChanged from the activity re-evaluates
 * them and refreshes the instruction and indices. Once a job has started, IsSelectable turns false
 * and the instruction no longer mentions selection. A link command opens the cleaning document
 * when the media manager has it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.SbDesCond
{
    using System.Collections.ObjectModel;
    using Prism.Commands;

    public class SbDesCondMaintenanceActivityViewModel : ChecklistActivityViewModel
    {
        private readonly SbDesCondMaintenanceActivity _activity;
        private readonly IMediaManager _mediaManager;

        public DelegateCommand LinkCommand { get; }

        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;

        public DelegateCommand RunSbDesMaintenanceCondAsyncCommand { get; }

        public DelegateCommand RunSbDesMaintenanceNtc30kAsyncCommand { get; }

        public ObservableCollection<string> ModuleList => _activity.ModuleList;

        /// <summary>
        /// Read and written through GetProperty and SetProperty under this name, which the
        /// constructor registers against the activity.
        /// </summary>
        public int SelectedModuleIndex
        {
            get { return GetProperty<int>(nameof(SelectedModuleIndex)); }
            set
            {
                SetProperty(nameof(SelectedModuleIndex), value);
                RaisePropertyChanged(nameof(SelectedModuleIndex));
            }
        }

        /// <summary>
        /// Starts true and is set false only after a StartJob on the activity completes without
        /// throwing; nothing here sets it back.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        public int SelectedMeterToolSnrIndex
        {
            get { return GetProperty<int>(nameof(SelectedMeterToolSnrIndex)); }
            set
            {
                SetProperty(nameof(SelectedMeterToolSnrIndex), value);
                RaisePropertyChanged(nameof(SelectedMeterToolSnrIndex));
            }
        }

        public int SelectedMeterTool2SnrIndex
        {
            get { return GetProperty<int>(nameof(SelectedMeterTool2SnrIndex)); }
            set
            {
                SetProperty(nameof(SelectedMeterTool2SnrIndex), value);
                RaisePropertyChanged(nameof(SelectedMeterTool2SnrIndex));
            }
        }

        public int SelectedIsfetToolSnrIndex
        {
            get { return GetProperty<int>(nameof(SelectedIsfetToolSnrIndex)); }
            set
            {
                SetProperty(nameof(SelectedIsfetToolSnrIndex), value);
                RaisePropertyChanged(nameof(SelectedIsfetToolSnrIndex));
            }
        }

        public List<string> MeterToolFilesSnrList => _activity.MeterToolFilesSnrList;

        public List<string> IsfetToolFilesSnrList => _activity.IsfetToolFilesSnrList;

        public bool TestIsRunning => _activity.TestIsRunning;

        public SbDesCondMaintenanceActivityViewModel(SbDesCondMaintenanceActivity activity,IMediaManager mediaManager)
            : base(activity)
                
        {
            _activity = activity;
            _mediaManager = mediaManager;
            // Both job commands share CanDo, so neither can start while any test is running.
            RunSbDesMaintenanceCondAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.SbDesConductivityMaintenance), CanDo);
            RunSbDesMaintenanceNtc30kAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.SbDesNtc30kMaintenance), CanDo);
            // Registers the four selection-index properties with the activity by name; the getters
            // and setters above use these names.
            RegisterProperty<int>(activity, nameof(SelectedModuleIndex));
            RegisterProperty<int>(activity, nameof(SelectedMeterToolSnrIndex));
            RegisterProperty<int>(activity, nameof(SelectedMeterTool2SnrIndex));
            RegisterProperty<int>(activity, nameof(SelectedIsfetToolSnrIndex));
            
            LinkCommand = new DelegateCommand(Link);

            activity.PropertyChanged += ActivityOnPropertyChanged;

        }

        private void ActivityOnPropertyChanged(object sender, 
              System.ComponentModel.PropertyChangedEventArgs e)
        {
            RunSbDesMaintenanceCondAsyncCommand.RaiseCanExecuteChanged();
            RunSbDesMaintenanceNtc30kAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();

            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedMeterToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedIsfetToolSnrIndex));
        }

        public override bool CanProceed()
        {
            // Proceed needs every mandatory test done, no test running and no validation errors.
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }

        public override Instruction Instruction
        {
            get
            {
                // A running test overrides the checklist state. If the device needs GUI attention,
                // the user is told to check and test; otherwise to wait for the result.
                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                        return new Instruction(NineFocusText.CheckAndTestInstruction," ");
                    return new Instruction(NineFocusText.TestIsRunningWaitingForTheResult + "\r\n" + "\r\n");
                }
                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                        // AwaitingStart has no instruction here and throws, as does any state not
                        // listed.
                        throw new ArgumentOutOfRangeException();
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finished:
                        // The selection text is shown only while more than one module is listed
                        // and no job has started yet.
                        if (ModuleList.Count > 1 && IsSelectable)
                            return new Instruction(NineFocusText.ClickTheTestWithSelectionButton, Text.ClickFinishInstruction);
                        else
                        {
                            return new Instruction(NineFocusText.ClickTheTestButtons, Text.ClickFinishInstruction);
                        }
                    default:
                        throw new ArgumentOutOfRangeException();
                }

            }
        }


        private void Link()
        {
            // The document is looked up by the same key that HasLink checks.
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");


        private bool CanDo()
        {
            return !TestIsRunning;
        }

        private async Task StartJob(NineFocusTest test)
        {
            try
            {
                // After the job returns, Proceed is re-evaluated and module selection is locked.
                // An exception from the job is swallowed and leaves IsSelectable unchanged.
                await _activity.StartJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
                IsSelectable = false;
                RaisePropertyChanged(nameof(IsSelectable));
                return;
            }
            catch (Exception)
            {
                return;
            }

        }
    }

}
