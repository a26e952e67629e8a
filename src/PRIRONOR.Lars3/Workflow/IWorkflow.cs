using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PRIRONOR.Lars3.Workflow
{
    /// <summary>
    /// A part of a workflow: its chapters, whether one of its items may start now, and whether it
    /// can be finished.
    /// </summary>
    public interface IWorkflow : INamed, ICompletable, IDataProducer, IInitializable, INotifyPropertyChanged
    {
        ObservableCollection<Chapter> Chapters { get; }

        bool CanFinish { get; }

        bool CanStartItem(IWorkflowItem item);
    }
}
