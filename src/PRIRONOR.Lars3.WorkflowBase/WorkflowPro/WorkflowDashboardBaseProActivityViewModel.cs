using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Workflow;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro
{
    /// <summary>
    /// View model of the workflow pro dashboard. Starting the certificate item asks whether the
    /// calibration certificate was performed.
    /// </summary>
    public class WorkflowDashboardBaseProActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly WorkflowDashboardBaseProActivity _activity;

        public WorkflowDashboardBaseProActivityViewModel(WorkflowDashboardBaseProActivity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;
            StartItemCommand = new DelegateCommand<IWorkflowItem>(StartItem, _activity.CanStartItem);
            ProceedCommand = new DelegateCommand(Proceed, () => _activity.CanFinish);
            CertificateConfirmationRequest = new InteractionRequest<IConfirmation>();
        }

        public string Name
        {
            get { return _activity.Name; }
        }

        public ObservableCollection<Chapter> Chapters
        {
            get { return _activity.Chapters; }
        }

        public Instruction Instruction
        {
            get { return _activity.WorkflowInstruction; }
        }

        public string MediaInstructionTitle
        {
            get { return _activity.MediaInstructionTitle; }
        }

        public IReadOnlyList<IMediaItem> MediaItems
        {
            get { return _activity.MediaItems; }
        }

        public bool IsMediaItemsListVisible
        {
            get { return _activity.IsMediaItemsListVisible; }
        }

        public string ProceedLabel
        {
            get { return _activity.ProceedLabel; }
        }

        public DelegateCommand<IWorkflowItem> StartItemCommand { get; }

        public DelegateCommand ProceedCommand { get; }

        public InteractionRequest<IConfirmation> CertificateConfirmationRequest { get; }

        private void StartItem(IWorkflowItem item)
        {
            try
            {
                _activity.StartItem(item);
                var certificate = item as CertificateWorkflowItem;
                if (certificate != null)
                {
                    CertificateConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.Confirmation)
                    {
                        Title = certificate.Name,
                        Content = Text.CalibrationCertificatePerformed
                    },
                    answer => certificate.CertificatePerformed = answer.Confirmed);
                }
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

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName == nameof(WorkflowDashboardBaseProActivity.WorkflowInstruction) ? nameof(Instruction) : e.PropertyName);
            StartItemCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
        }
    }
}
