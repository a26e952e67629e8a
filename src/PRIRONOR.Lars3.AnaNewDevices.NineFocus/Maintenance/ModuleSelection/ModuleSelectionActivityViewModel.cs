/*
 * Adapts ModuleSelectionActivity for the view. It exposes the module list, an instruction naming
 * any missing tool files, a proceed label and a Proceed command that is enabled once a module is
 * selected. Every PropertyChanged from the activity refreshes these properties and re-evaluates
 * the command.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;


namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.ModuleSelection
{
    public class ModuleSelectionActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly ModuleSelectionActivity _activity;

        public DelegateCommand ProceedCommand { get; }

        /// <summary>
        /// Returns a new collection on every read, holding the same item objects. The view rebinds
        /// after each notification, and IsSelected set on an item still reaches the activity.
        /// </summary>
        public ObservableCollection<INineFocusModuleDefinition> SystemOverview
            => new ObservableCollection<INineFocusModuleDefinition>(_activity.SystemOverview);

        public void CheckClick()
        {
            // The activity then raises a change notification, which in turn refreshes this view
            // model.
            _activity.CheckClick();
        }


        public Instruction Instruction
        {
            get
            {
                // Each missing kit gets its own line ending in \r, between the heading and the
                // cancel text. Example: meter and voltmeter missing gives the heading, the meter
                // kit line, the voltmeter line, then the cancel text.
                if (_activity.IsfetMissing || _activity.DvmMissing || _activity.MeterMissing)
                {
                    string Meter = "";
                    string Isfet = "";
                    string DvM = "";
                    if (_activity.MeterMissing == true)
                    {
                         Meter = NineFocusText.MeterCalibrationKit + "\r";
                    }
                    if(_activity.IsfetMissing == true)
                    {
                        Isfet = NineFocusText.SevenConductivityIsfetKit + "\r";
                    }
                    if (_activity.DvmMissing == true)
                    {
                        DvM = NineFocusText.DigitalVoltMeter + "\r";
                    }

                    string Mistake = NineFocusText.TheFollowingToolFilesAreMissing + "\r";
                    Mistake = Mistake +  Meter + Isfet + DvM + NineFocusText.CancelTheWorkflow;
                    return new Instruction(Mistake, Text.ClickFinishInstruction, InstructionCharacter.Excalamation);
                }
                return new Instruction(NineFocusText.SelectAllModulesInstruction, Text.ClickNextInstruction );
            }
        }

        public bool CanProceed()
        {
            if (_activity.SomethingIsSelected) { return true; }
            return false;
        }

        public string ProceedLabel
        {
            get
            {
                // Matches the Instruction, which tells the user to click Finish when tool files
                // are missing.
                if (_activity.IsfetMissing || _activity.MeterMissing || _activity.DvmMissing)
                {
                    return PRIRONOR.Lars3.Properties.Text.Finish; 
                }
                // Every state falls to the default label.
                switch (_activity.State)
                {
                    
                        default:
                            return PRIRONOR.Lars3.Properties.Text.Next;
                }
            }
        }

        public ModuleSelectionActivityViewModel(ModuleSelectionActivity activity)
        {
            this._activity = activity;
            // CanProceed is re-evaluated only when RaiseCanExecuteChanged runs in the activity
            // handler.
            ProceedCommand = new DelegateCommand(async () => await Proceed(), CanProceed);
            this._activity.PropertyChanged += ActivityOnPropertyChanged;
        }

        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ProceedLabel));
            RaisePropertyChanged(nameof(SystemOverview));
            ProceedCommand.RaiseCanExecuteChanged();
        }

        private async Task Proceed()
        {
            try
            {
                await _activity.Proceed();
                return;
            }
            catch (Exception)
            {
                return;
            }
        }

        public string Name => _activity.Name;
    }
}
