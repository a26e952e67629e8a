/*
 * Holds an ordered list of workflows. It initializes each one and then sets it inactive, and lets
 * callers step from a workflow to the next one in list order.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;

    public abstract class AquariusBaseWorkflowCollection : IAquariusBaseWorkflowCollection
    {
        public abstract ObservableCollection<IAquariusBaseWorkflow> List { get; }

        public Task InitializeAsync()
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                IAquariusBaseWorkflow workflow = this.List[i];
                workflow.InitializeAsync();
                workflow.SetToInactive();
            }

            return Task.FromResult(0);
        }

        public IAquariusBaseWorkflow GetNextWorkflow(IAquariusBaseWorkflow currentWorkflow)
        {
            var currentIndex = this.List.IndexOf(currentWorkflow);
            var nextIndex = currentIndex + 1;
            // Returns null both for the last workflow and for one not in the list; with three
            // workflows, the third yields null.
            if (currentIndex < 0 || nextIndex >= this.List.Count)
            {
                return null;
            }

            return this.List[nextIndex];
        }
    }
}
