/*
 * Service-data sub-workflow made of one chapter holding one mandatory service-date activity. Each
 * completion of that activity raises the HasUnsavedData notice and the Completed event, whatever
 * the result. Only a pass sets CanFinish, and no code here sets it back to false.
 * MaintenanceExecutable's _serviceDataWorkflow_Completed reads CanFinish to decide whether to
 * bring in the later chapters.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Balance.Workflow.ServiceData;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Workflow
{
    public class ServiceDataWorkflow : ObservableObject, IServiceDataWorkflow, IUniqueExtension
    {
        public event EventHandler Completed;
        private readonly ActivityWorkflowItem _serviceDateWorkflowItem;
        private bool _canFinish;

        public string Name => Text.ServiceDataWorkflowTitle;
        public ObservableCollection<Chapter> Chapters { get; } = new ObservableCollection<Chapter>();

        public ServiceDataWorkflow(IActivityFactory activityFactory)
        {
            var serviceDataChapter = new Chapter { Name = Name };

            _serviceDateWorkflowItem = new ActivityWorkflowItem(activityFactory, typeof(ServiceDateActivity), serviceDataChapter)
            {
                IsMandatory = true
            };

            serviceDataChapter.AddItem(_serviceDateWorkflowItem);
            Chapters.Add(serviceDataChapter);

            _serviceDateWorkflowItem.Completed += ServiceDateActivityCompleted;
        }

        private void ServiceDateActivityCompleted(object sender, EventArgs e)
        {
            if (_serviceDateWorkflowItem.Result == ExecutorResult.Passed)
            {
                CanFinish = true;
            }

            RaisePropertyChanged("HasUnsavedData");
            RaiseCompleted();
        }

        /// <summary>
        /// There is nothing to prepare, so it returns an already completed task.
        /// </summary>
        public Task InitializeAsync()
        {
            return Task.FromResult(0);
        }

        public bool CanFinish
        {
            get { return _canFinish; }
            set
            {
                // Raises the notice only on an actual change.
                if (value != _canFinish)
                {
                    _canFinish = value;
                    RaisePropertyChanged("CanFinish");
                }
            }
        }

        public bool CanStartItem(IWorkflowItem item)
        {
            // Compared by reference. Service date can be rerun until it passed.
            if (item == _serviceDateWorkflowItem)
            {
                return _serviceDateWorkflowItem.Result != ExecutorResult.Passed;
            }

            // Any other item, even one with the same name, throws.
            throw new InvalidOperationException();
        }

        private void RaiseCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        public bool HasUnsavedData
        {
            // True if any item in any chapter reports unsaved data; with the single item, this
            // mirrors that item's flag.
            get { return Chapters.Any(chapter => chapter.Items.Any(item => item.HasUnsavedData)); }
        }
    }
}
