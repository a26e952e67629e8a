using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest
{
    /// <summary>
    /// View model of a single-module dashboard: the chapters, starting a step and finishing.
    /// </summary>
    public abstract class SingleModuleFunctionalTestBaseActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly SingleModuleFunctionalTestBaseActivity _activity;

        protected SingleModuleFunctionalTestBaseActivityViewModel(SingleModuleFunctionalTestBaseActivity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
            _activity.PropertyChanged += Activity_PropertyChanged;
            StartItemCommand = new DelegateCommand<IWorkflowItem>(StartItem, _activity.CanStartItem);
            ProceedCommand = new DelegateCommand(Proceed, () => _activity.CanFinish);
        }

        public string Name => _activity.Name;

        public ObservableCollection<Chapter> Chapters => _activity.Chapters;

        /// <summary>
        /// Finishing once it is allowed, else working through the steps.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                if (_activity.CanFinish)
                {
                    return new Instruction(WorkflowBaseText.ClickFinishInstruction);
                }
                return new Instruction(PRIRONOR.Lars3.Properties.Text.PerformTasksStepByStep);
            }
        }

        public DelegateCommand<IWorkflowItem> StartItemCommand { get; }

        public DelegateCommand ProceedCommand { get; }

        private void StartItem(IWorkflowItem item)
        {
            try
            {
                _activity.StartItem(item);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void Proceed()
        {
            try
            {
                _activity.Finish();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            RaisePropertyChanged(nameof(Instruction));
            StartItemCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
        }
    }
}
