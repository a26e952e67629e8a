using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.Workflow;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.BaseClasses
{
    /// <summary>
    /// View model of the dashboard of a balance test workflow: the chapters, starting an item,
    /// finishing the workflow and the service manual of the workflow.
    /// </summary>
    public abstract class TestBaseActivityViewModel : ObservableObject, IViewModel
    {
        private readonly WorkflowExecutableActivity _activity;

        protected TestBaseActivityViewModel(WorkflowExecutableActivity activity, IMediaManager mediaManager)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (mediaManager == null) throw new ArgumentNullException(nameof(mediaManager));

            _activity = activity;
            MediaManager = mediaManager;
            _activity.PropertyChanged += Activity_PropertyChanged;
            StartItemCommand = new DelegateCommand<IWorkflowItem>(_activity.StartItem, _activity.CanStartItem);
            FinishCommand = new DelegateCommand(_activity.Finish, () => _activity.CanFinish);
            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual);
        }

        protected IMediaManager MediaManager { get; }

        public string Name
        {
            get { return _activity.Name; }
        }

        public ObservableCollection<Chapter> Chapters
        {
            get { return _activity.Chapters; }
        }

        /// <summary>
        /// True once an item of the workflow has a result.
        /// </summary>
        public bool WorkflowStarted
        {
            get { return Chapters.Any(chapter => chapter.Items.Any(item => item.Result != ExecutorResult.NoInfo)); }
        }

        public DelegateCommand<IWorkflowItem> StartItemCommand { get; }

        public DelegateCommand FinishCommand { get; }

        public DelegateCommand OpenServiceManualCommand { get; }

        /// <summary>
        /// The document key of the service manual the dashboard links to.
        /// </summary>
        public string ServiceManual { get; protected set; } = "ServiceManualDocumentNumber";

        public virtual bool HasOpenServiceManual
        {
            get { return MediaManager.IsDocumentAvailable(ServiceManual); }
        }

        private void OpenServiceManual()
        {
            MediaManager.OpenDocument(ServiceManual);
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            if (e.PropertyName == "CanFinish")
            {
                FinishCommand.RaiseCanExecuteChanged();
            }
            StartItemCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(WorkflowStarted));
        }
    }
}
