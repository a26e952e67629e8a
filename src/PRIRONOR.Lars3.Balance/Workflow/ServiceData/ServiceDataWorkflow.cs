using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow.ServiceData
{
    /// <summary>
    /// One chapter with the service date of the balance; it can finish once the service date passed.
    /// </summary>
    public class ServiceDataWorkflow : ObservableObject, IServiceDataWorkflow, IUniqueExtension
    {
        private readonly ActivityWorkflowItem _serviceDateWorkflowItem;

        public event EventHandler Completed;

        public ServiceDataWorkflow(IActivityFactory activityFactory)
        {
            var chapter = new Chapter { Name = Name };
            _serviceDateWorkflowItem = new ActivityWorkflowItem(activityFactory, typeof(ServiceDateActivity), chapter) { IsMandatory = true };
            _serviceDateWorkflowItem.Completed += ServiceDate_Completed;
            chapter.AddItem(_serviceDateWorkflowItem);
            Chapters.Add(chapter);
        }

        public string Name
        {
            get { return Text.ServiceDataWorkflowTitle; }
        }

        public ObservableCollection<Chapter> Chapters { get; } = new ObservableCollection<Chapter>();

        public bool CanFinish
        {
            get { return _serviceDateWorkflowItem.Result == ExecutorResult.Passed; }
        }

        public bool HasUnsavedData
        {
            get { return Chapters.Any(chapter => chapter.Items.Any(item => item.HasUnsavedData)); }
        }

        public Task InitializeAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// The service date can be written again until it passed.
        /// </summary>
        public bool CanStartItem(IWorkflowItem item)
        {
            if (item == _serviceDateWorkflowItem)
            {
                return !CanFinish;
            }
            throw new InvalidOperationException();
        }

        private void ServiceDate_Completed(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(CanFinish));
            RaisePropertyChanged(nameof(HasUnsavedData));
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
