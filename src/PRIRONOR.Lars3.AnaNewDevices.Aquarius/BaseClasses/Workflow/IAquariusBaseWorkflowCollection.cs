/*
 * An initializable, observable list of workflows that can return the workflow following a given
 * one.
 */
using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    public interface IAquariusBaseWorkflowCollection : IInitializable, IUniqueExtension
    {
        ObservableCollection<IAquariusBaseWorkflow> List { get; }

        IAquariusBaseWorkflow GetNextWorkflow(IAquariusBaseWorkflow currentWorkflow);
    }
}
