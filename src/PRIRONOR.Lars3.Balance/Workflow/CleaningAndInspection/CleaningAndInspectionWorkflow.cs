using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Checklist.Cleaning;
using PRIRONOR.Lars3.Balance.Checklist.Inspection;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow.CleaningAndInspection
{
    /// <summary>
    /// One chapter with the mandatory cleaning and then the inspection of the balance; it can finish
    /// once both have a result.
    /// </summary>
    public class CleaningAndInspectionWorkflow : ObservableObject, ICleaningAndInspectionWorkflow, IUniqueExtension
    {
        private readonly ActivityWorkflowItem _cleaningWorkflowItem;
        private readonly ActivityWorkflowItem _inspectionWorkflowItem;

        public event EventHandler Completed;

        public CleaningAndInspectionWorkflow(IActivityFactory activityFactory)
        {
            var chapter = new Chapter { Name = Name };

            _cleaningWorkflowItem = new ActivityWorkflowItem(activityFactory, typeof(CleaningActivity), chapter) { IsMandatory = true };
            _cleaningWorkflowItem.Completed += Item_Completed;
            chapter.AddItem(_cleaningWorkflowItem);

            _inspectionWorkflowItem = new ActivityWorkflowItem(activityFactory, typeof(InspectionActivity), chapter) { IsMandatory = true };
            _inspectionWorkflowItem.Completed += Item_Completed;
            chapter.AddItem(_inspectionWorkflowItem);

            Chapters.Add(chapter);
        }

        public string Name
        {
            get { return Text.CleaningAndInspectionWorkflowTitle; }
        }

        public ObservableCollection<Chapter> Chapters { get; } = new ObservableCollection<Chapter>();

        public bool CanFinish
        {
            get { return IsDone(_cleaningWorkflowItem) && IsDone(_inspectionWorkflowItem); }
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
        /// The inspection follows the cleaning.
        /// </summary>
        public bool CanStartItem(IWorkflowItem item)
        {
            if (item == _cleaningWorkflowItem)
            {
                return true;
            }
            if (item == _inspectionWorkflowItem)
            {
                return IsDone(_cleaningWorkflowItem);
            }
            throw new InvalidOperationException();
        }

        private static bool IsDone(IWorkflowItem item)
        {
            return item.Result == ExecutorResult.Passed || item.Result == ExecutorResult.Failed || item.Result == ExecutorResult.NotAvailable;
        }

        private void Item_Completed(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(CanFinish));
            RaisePropertyChanged(nameof(HasUnsavedData));
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
