/*
 * Lets the user choose which connected modules a maintenance workflow covers, and checks that the
 * tool files those modules need are present. OnActivateAsync builds SystemOverview from the
 * helper's system info, counts the meter, conductivity ISFET and voltmeter tool files, then calls
 * CheckClick. CheckClick turns the selection and those counts into the Missing flags and
 * SomethingIsSelected, and the view model also exposes it. Proceed works only in
 * ReadyToFinishState and calls Finish. Finish derives Result from the flags and, on a pass, builds
 * a named-table BinSection that serves as both the workflow configuration and the customer report
 * data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;   

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.ModuleSelection
{
    public class ModuleSelectionActivity : BaseActivity, IWorkflowConfiguratorActivity, IReportActivity
    {
        private NineFocusActivityHelper _nineFocusActivityHelper;
        public bool MeterMissing { get; set; } = false; 
        public bool DvmMissing { get; set; } = false;
        public bool IsfetMissing { get; set; } = false;
        public bool SomethingIsSelected { get; set; } = false;

        private ObservableCollection<INineFocusModuleDefinition> _systemOverview
            = new ObservableCollection<INineFocusModuleDefinition>();
        public ObservableCollection<INineFocusModuleDefinition> SystemOverview
        {
            get { return _systemOverview; } 
            set
            {
                _systemOverview = value;
                RaisePropertyChanged(nameof(SystemOverview));
            }
        }

        /// <summary>
        /// Built only by CreateWorkflowConfigurationData, so it stays null until a Finish with a
        /// passed result. GetWorkflowConfiguration and the report entry both hand out this same
        /// object.
        /// </summary>
        private BinSection ResultData;
        private ICustomerReportFileHandler _CustomerReportFileHandler;
        /// <summary>
        /// Numbers of tool files found at activation. They stay 0 until OnActivateAsync runs, so an
        /// earlier CheckClick reports every needed kit as missing.
        /// </summary>
        int _calibKidListCount;
        int _calibKidCondIsfetListCount;
        int _voltMeterListCount;
        /// <summary>
        /// Scratch flags that are reset at the start of each CheckClick.
        /// </summary>
        bool _isCalibKidNeeded;
        bool _isCalibKidCondIsfetNeeded;
        bool _isVoltMeterNeeded;
        /// <summary>
        /// Recomputes every flag from scratch on each call, so deselecting a module clears the
        /// requirement it added. Conductivity modules need the meter kit and the conductivity ISFET
        /// kit; pH/redox modules need the meter kit and the voltmeter. Example: one AmmPhRedoxIon
        /// selected, with 2 meter files and 0 voltmeter files, gives DvmMissing true and the other
        /// two flags false.
        /// </summary>
        public void CheckClick()
        {
            _isCalibKidNeeded = false;
            _isCalibKidCondIsfetNeeded = false;
            _isVoltMeterNeeded = false;
            MeterMissing = false;
            IsfetMissing = false;
            DvmMissing = false;
            bool sth = false;
            foreach (var item in SystemOverview)
            {
                if (item.IsSelected)
                {
                    sth = true;
                }
                if (item.IsSelected == true)
                {
                    if (item.ModuleType == ModuleType.AmmCond || item.ModuleType == ModuleType.SbDesCond)
                    {
                        _isCalibKidNeeded = true;
                        _isCalibKidCondIsfetNeeded = true;
                    }
                }

                if (item.IsSelected == true)
                {
                    if (item.ModuleType == ModuleType.AmmPhRedoxIon || item.ModuleType == ModuleType.SbDesPhRedox)
                    {
                        _isCalibKidNeeded = true;
                        _isVoltMeterNeeded = true;
                    }
                }
            }
            if (_isCalibKidNeeded == true && _calibKidListCount == 0)
            {
                MeterMissing = true;
            }
            if (_isCalibKidCondIsfetNeeded == true && _calibKidCondIsfetListCount == 0)
            {
                IsfetMissing = true;
            }
            if (_isVoltMeterNeeded == true && _voltMeterListCount == 0)
            {
                DvmMissing = true;
            }
            SomethingIsSelected = sth;
            // The view model reacts to any change notification from this activity. It re-reads
            // Instruction, ProceedLabel and SystemOverview and re-evaluates CanProceed, so this
            // raise refreshes the screen after the flags change.
            RaisePropertyChanged("Instruction");
        }

        public override string Name { get; } = NineFocusText.ModuleSelection;

        public ModuleSelectionActivity(NineFocusActivityHelper nineFocusActivityHelper)
        {
            _nineFocusActivityHelper = nineFocusActivityHelper;
        }

        protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                List<INineFocusModuleDefinition> tempSystemList = _nineFocusActivityHelper.GetSystemInfo();
                // Keeps connected modules, plus any entry whose name contains NineFocus even if it
                // reports as not connected.
                tempSystemList.RemoveAll(o => (!o.ModuleIsConnected && !o.ModuleName.Contains("NineFocus")));
                // Channel 19 entries are excluded, whatever their connection state.
                tempSystemList.RemoveAll(o => o.ModuleChannel == 19);
                SystemOverview = new ObservableCollection<INineFocusModuleDefinition>(
                      tempSystemList);

                // The index is looked up in tempSystemList, which still has the same order as the
                // new collection. The channel 0 entry then moves to the top.
                int listIndex = tempSystemList.FindIndex(o => o.ModuleChannel == 0);
                SystemOverview.Move(listIndex, 0);

                _calibKidListCount = _nineFocusActivityHelper.ToolFileList(
                    CommonBaseConstants.ConfigDataPath, "calibkit_meter").Count;

                _calibKidCondIsfetListCount = _nineFocusActivityHelper.ToolFileList(
                    CommonBaseConstants.ConfigDataPath, "calibkit_cond_ISFET").Count;

                _voltMeterListCount = _nineFocusActivityHelper.ToolFileList(
                   CommonBaseConstants.ConfigDataPath, "voltmeter").Count;

                // Runs the missing-tool check once, so the flags and the Instruction match the
                // initial selection before the user changes anything.
                CheckClick();
            }
            catch (Exception)
            {
                // Any failure while building the list ends activation quietly, leaving whatever
                // SystemOverview and counts were set so far.
                return;
            }
            await Task.FromResult(0);  
        }

        protected override async Task OnCancelAsync()
        {
            // Marks the activity Canceled before the base cancel logic runs.
            Result = ExecutorResult.Canceled;
            await base.OnCancelAsync();
        }

        public ModuleSelectionState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }
        
        private ModuleSelectionState _state;


        public async Task Proceed()
        {
            // Proceed is valid only in ReadyToFinishState; in any other state it throws, and the
            // view model swallows the exception.
            if (State == ModuleSelectionState.ReadyToFinishState)
            {
                await Finish();
                return;
            }
            throw new ArgumentOutOfRangeException();
        }

        private async Task Finish()
        {
            // Result is set first because CreateWorkflowConfigurationData writes it into the
            // table. A failed result skips both the table and the report entry, and RaiseCompleted
            // is called in either case.
            Result = GetExecutorResult();
            if (Result == ExecutorResult.Passed)
            {
                CreateWorkflowConfigurationData();
                if (_CustomerReportFileHandler != null)
                    AddReportBinEntry(_CustomerReportFileHandler);
            }
            await Task.FromResult(0);
            RaiseCompleted();
        }

        protected virtual ExecutorResult GetExecutorResult()
        {
            // Only tool files are checked here, not the selection, because the view model enables
            // Proceed only when something is selected.
            if (this.MeterMissing || this.DvmMissing ||this.IsfetMissing)
            {
                return ExecutorResult.Failed;
            }
            return ExecutorResult.Passed;
        }

        protected virtual void CreateRecord() { }

        protected virtual void CreateWorkflowConfigurationData()
        {
            // Each call replaces ResultData with a new section bound to this activity. The header
            // describes a named table with four labelled columns, mapped to the row keys
            // IsSelected, ModuleChannel, ModuleName and ModuleSerialNumber, plus an empty fifth
            // column.
            ResultData = new BinSection(this);
            ResultData.AddKeyValue("BinSectionConverter", "NamedTable",EValueType.kString);
            ResultData.AddKeyValue("TableLabel", NineFocusText.ModuleSelection, EValueType.Text);
            ResultData.AddKeyValue("TableKey", "",EValueType.kString);
            ResultData.AddKeyValue("TableColumnLabel_1", "IsSelected",EValueType.kString);
            ResultData.AddKeyValue("TableColumnLabel_2", "ModuleChannel", EValueType.kString);
            ResultData.AddKeyValue("TableColumnLabel_3", "ModuleName", EValueType.kString);
            ResultData.AddKeyValue("TableColumnLabel_4", "ModuleSerialNumber", EValueType.kString);
            ResultData.AddKeyValue("TableColumnLabel_5", "", EValueType.kString);
            ResultData.AddKeyValue("TableColumnMappingKey_1", "IsSelected", EValueType.kString);
            ResultData.AddKeyValue("TableColumnMappingKey_2", "ModuleChannel", EValueType.kString);
            ResultData.AddKeyValue("TableColumnMappingKey_3", "ModuleName", EValueType.kString);
            ResultData.AddKeyValue("TableColumnMappingKey_4", "ModuleSerialNumber", EValueType.kString);
            ResultData.AddKeyValue("TableColumnMappingKey_5", "", EValueType.kString);
            // NoOfRows matches the number of row blocks written below, since both come from the
            // same collection.
            ResultData.AddKeyValue("NoOfRows", _systemOverview.Count);

            int noOfValues = 0;
            string keySuffix;
            // Rows are numbered from 1 in SystemOverview order, so the channel 0 module comes
            // first after activation. With three modules the keys run from ModuleName_1 to
            // ModuleName_3. Each row stores more fields than the table shows as columns.
            foreach (INineFocusModuleDefinition item in SystemOverview)
            {
                noOfValues += 1;
                keySuffix = "_" + noOfValues.ToString();

                ResultData.AddKeyValue("ModuleName" + keySuffix, item.ModuleName, EValueType.kString);
                ResultData.AddKeyValue("ModuleSerialNumber" + keySuffix, item.ModuleSerialNumber, EValueType.kString);
                ResultData.AddKeyValue("ModuleType" + keySuffix, item.ModuleType.ToString(), EValueType.kString);
                ResultData.AddKeyValue("ModuleChannel" + keySuffix, item.ModuleChannel);
                ResultData.AddKeyValue("ModuleIsInDsm" + keySuffix, item.ModuleIsInDsm.ToString(), EValueType.kString);
                ResultData.AddKeyValue("ModuleIsInDsmSystem" + keySuffix, item.ModuleIsInDsmSystem.ToString(), EValueType.kString);
                ResultData.AddKeyValue("PressureSensorIsConnected" + keySuffix, item.PressureSensorIsConnected.ToString(), EValueType.kString);
                ResultData.AddKeyValue("IsSelected" + keySuffix, item.IsSelected.ToString(), EValueType.kString);
                ResultData.AddKeyValue("EasyMixIsConnected" + keySuffix, item.EasyMixIsConnected.ToString(), EValueType.kString);
                ResultData.AddKeyValue("ModuleIsConnected" + keySuffix, item.ModuleIsConnected.ToString(), EValueType.kString);
                ResultData.AddKeyValue("SoftwareVersion" + keySuffix, item.SoftwareVersion, EValueType.kString);

            }
            // Finish calls this method only when Result is Passed, so this value is Passed there.
            ResultData.AddKeyValue("ActivityResult", Result.ToString(), EValueType.kString);
            ResultData.AddKeyValue("AdditionalActivityData", 0);
        }

        private void AddReportBinEntry(ICustomerReportFileHandler CustomerReportFileHandler)
        {
            CustomerReportFileHandler.AddDataToFile(ResultData);
        }

        /// <summary>
        /// Unless a handler is set here before Finish, no report entry is written.
        /// </summary>
        public void SetCustomerReportFileHandler(ICustomerReportFileHandler customerReportFileHandler)
        {
            _CustomerReportFileHandler = customerReportFileHandler;
        }

        public object GetWorkflowConfiguration()
        {
            return ResultData;
        }

        /// <summary>
        /// Accepts only the strings Default and FunctionalTest. Any other value or type returns
        /// false and changes nothing.
        /// </summary>
        public override bool SetConfiguration(object nineFocusActivityConf)
        {
            if (nineFocusActivityConf is string value)
            {
                if (value == "Default")
                    return true;
                if (value == "FunctionalTest")
                {
                    removeModulesForFunctionalWorkflow();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes SbDesPhRedox and SbDesCond modules from the current list. ToList copies the
        /// matches first, so the collection is not changed while it is being enumerated.
        /// OnActivateAsync builds a fresh list, so whether the removal holds depends on the order
        /// of these calls.
        /// </summary>
        private void removeModulesForFunctionalWorkflow()
        {
            foreach (var module in _systemOverview
                .Where(m => m.ModuleType == ModuleType.SbDesPhRedox || m.ModuleType == ModuleType.SbDesCond)
                .ToList())
            {
                _systemOverview.Remove(module);
            }
            // The view model refreshes SystemOverview on any notification from this activity, so
            // raising this name is enough to update the view.
            RaisePropertyChanged(nameof(removeModulesForFunctionalWorkflow));
        }

        /// <summary>
        /// Always reports Default, even after a FunctionalTest configuration.
        /// </summary>
        public override object GetConfiguration()
        {
            return "Default";
        }
    }
}
