using System.ComponentModel;
using PRIRONOR.Lars3.Activity;

namespace PRIRONOR.Lars3.Workflow
{
    /// <summary>
    /// One step of a workflow chapter. Starting it gives the activity the workflow shows; when that
    /// activity completes, the item takes over its result and raises Completed.
    /// </summary>
    public interface IWorkflowItem : INamed, IResultProvider, ICompletable, IDataProducer, INotifyPropertyChanged
    {
        /// <summary>
        /// The chapter that holds the item.
        /// </summary>
        Chapter Chapter { get; }

        /// <summary>
        /// A mandatory item must be completed before the chapter counts as done.
        /// </summary>
        bool IsMandatory { get; set; }

        /// <summary>
        /// Marks the item the workflow proposes to run next.
        /// </summary>
        bool IsNext { get; set; }

        /// <summary>
        /// Configuration handed to the activity when the item starts; null keeps the activity's own.
        /// </summary>
        object WorkflowItemConfiguration { get; }

        /// <summary>
        /// Creates the activity of this run of the item. Each call gives a new activity.
        /// </summary>
        IActivity Start();
    }
}
