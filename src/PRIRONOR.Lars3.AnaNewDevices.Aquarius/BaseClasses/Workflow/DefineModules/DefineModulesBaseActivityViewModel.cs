using System;
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules
{
    /// <summary>
    /// View model of the define-modules step: the modules to select, the instruction (a warning
    /// while a selected module is missing in DSM) and proceeding once the selection has no errors.
    /// </summary>
    public abstract class DefineModulesBaseActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly DefineModulesBaseActivity _activity;

        protected DefineModulesBaseActivityViewModel(DefineModulesBaseActivity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
            _activity.PropertyChanged += Activity_PropertyChanged;
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
        }

        /// <summary>
        /// The instruction of the step.
        /// </summary>
        protected virtual string InstructionText => AquariusText.DefineModulesInstruction;

        public string Name => _activity.Name;

        public IAquariusDevices AquariusDevices => _activity.AquariusDevices;

        public virtual Instruction Instruction
        {
            get
            {
                if (_activity.ModuleNotInDsm)
                {
                    return new Instruction(AquariusText.MakeSureAllConnectedModulesAreListedInDsm, InstructionCharacter.Warning);
                }
                return new Instruction(InstructionText);
            }
        }

        public virtual string ProceedLabel => AquariusText.Finish;

        public DelegateCommand ProceedCommand { get; }

        protected virtual bool CanProceed()
        {
            return !HasErrors && _activity.AquariusDevices != null && !_activity.AquariusDevices.HasErrors;
        }

        private void Proceed()
        {
            try
            {
                _activity.Proceed();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(AquariusDevices));
            RaisePropertyChanged(nameof(Instruction));
            ProceedCommand.RaiseCanExecuteChanged();
        }
    }
}
