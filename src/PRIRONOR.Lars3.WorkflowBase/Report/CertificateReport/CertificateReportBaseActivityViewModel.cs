using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using Prism.Commands;

namespace PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport
{
    /// <summary>
    /// View model of the certificate report dashboard: the chapters, the chapters still to come,
    /// starting an item and finishing the report.
    /// </summary>
    public abstract class CertificateReportBaseActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly CertificateReportBaseActivity _activity;

        protected CertificateReportBaseActivityViewModel(CertificateReportBaseActivity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;
            StartItemCommand = new DelegateCommand<IWorkflowItem>(StartItem, _activity.CanStartItem);
            ProceedCommand = new DelegateCommand(Proceed, () => _activity.CanFinish);
        }

        public string Name
        {
            get { return _activity.Name; }
        }

        public ObservableCollection<Chapter> Chapters
        {
            get { return _activity.Chapters; }
        }

        public ObservableCollection<string> UpcomingChapters
        {
            get { return _activity.UpcomingChapters; }
        }

        /// <summary>
        /// A device missing in DSM or missing rights come first; then finishing once it is allowed,
        /// else working through the chapters.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                if (_activity.DeviceNotInDsm)
                {
                    return new Instruction(WorkflowBaseText.DeviceNotinDSMReportNotPossible, InstructionCharacter.Warning);
                }
                if (_activity.HasNoUserRights)
                {
                    return new Instruction(WorkflowBaseText.CertificateUserRightsError, InstructionCharacter.Warning);
                }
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

        /// <summary>
        /// Every change of the activity may change the instruction and what can be started or
        /// finished.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            RaisePropertyChanged(nameof(Instruction));
            StartItemCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
        }
    }
}
