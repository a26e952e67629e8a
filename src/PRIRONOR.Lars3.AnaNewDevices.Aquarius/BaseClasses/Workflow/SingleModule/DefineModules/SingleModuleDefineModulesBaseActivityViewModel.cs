/*
 * Presents the single module definition step. The user first picks one module type from the
 * overview's list, then, unless the activity has already handed a terminal to the base, reviews
 * the Aquarius devices. Visibility, button label, instruction and whether Proceed may run all
 * follow the activity state. Every activity property change refreshes the command and the
 * visibility flags.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Style.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules
{
    public abstract class SingleModuleDefineModulesBaseActivityViewModel : DefineModulesBaseActivityViewModel
    {
        private readonly SingleModuleDefineModulesBaseActivity _activity;

        public ModuleType SelectedModuleType
        {
            get
            {
                // Held in the property store and registered in the constructor against the
                // activity's SystemOverview, the object whose SelectedModuleType the activity
                // reads.
                return this.GetProperty<ModuleType>();
            }

            set
            {
                this.SetProperty(value);
                this.RaisePropertyChanged(nameof(this.SelectedModuleType));
            }
        }

        public IEnumerable<ModuleType> ModuleTypeList
        {
            get
            {
                return this._activity.SystemOverview.ModuleTypeList;
            }
        }

        public bool ShowModuleTypeSelection
        {
            get
            {
                // Initializing also counts, so the type selection is visible before the activity
                // reaches SelectingModuleType.
                switch (this._activity.State)
                {
                    case DefineModulesState.Initializing:
                    case DefineModulesState.SelectingModuleType:
                        return true;

                    default:
                        return false;
                }
            }
        }

        public bool ShowAquariusDevices
        {
            get
            {
                return this._activity.State == DefineModulesState.SelectingModules;
            }
        }

        public override string ProceedLabel
        {
            get
            {
                // Finish appears only on the device list; for a terminal the label stays Next,
                // because the activity passes a terminal to the base Proceed straight from the
                // type selection.
                if (this.ShowAquariusDevices)
                {
                    return AquariusText.Finish;
                }
                else
                {
                    return AquariusText.Next;
                }
            }
        }
        protected override bool CanProceed()
        {
            switch (this._activity.State)
            {
                case DefineModulesState.SelectingModuleType:
                    // While the selection is still None, the button stays disabled.
                    return this.SelectedModuleType != ModuleType.None;

                case DefineModulesState.SelectingModules:

                    // Both this view model and the device collection must be free of validation
                    // errors; any other state, including Initializing, disables Proceed.
                    return !this.HasErrors && !this._activity.AquariusDevices.HasErrors;

                default:
                    return false;
            }
        }

        public override Instruction Instruction
        {
            get
            {
                // The base instruction is used only on the device list when the activity reports a
                // module missing from DSM; every other case shows the select-one-module prompt.
                if(this._activity.State == DefineModulesState.SelectingModules && this._activity.ModuleNotInDsm)
                {
                    return base.Instruction;
                }

                return new Instruction(AquariusText.SelectOneModuleThatIsPartFunctionalTest);
            }
        }

        public SingleModuleDefineModulesBaseActivityViewModel(SingleModuleDefineModulesBaseActivity activity)
            : base(activity)
        {
            this._activity = activity;

            this.RegisterProperty<ModuleType>(this._activity.SystemOverview, nameof(this.SelectedModuleType));

            this._activity.PropertyChanged += this.Activity_PropertyChanged;
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs for any property name, including the overview changes the activity forwards, so
            // picking a module type re-evaluates CanProceed.
            this.ProceedCommand.RaiseCanExecuteChanged();

            this.RaisePropertyChanged(nameof(this.ShowModuleTypeSelection));
            this.RaisePropertyChanged(nameof(this.ShowAquariusDevices));
        }
    }
}
