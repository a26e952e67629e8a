/*
 * Contract for a whole checklist test. It exposes its items and item options, an optional
 * single-module manual checklist, initialization that is asynchronous and takes a cancellation
 * token, a reset, and an overall executor result. It also raises change notifications for its
 * flags covering unsaved data, expansion and whether the test may finish.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Checklist.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    public interface IChecklistTest : INotifyPropertyChanged
    {
        IEnumerable<IChecklistTestItem> Checklist { get; }
        IEnumerable<IChecklistItemOption> ChecklistOptions { get; }
        string Name { get; }

        void Reset();

        bool HasManualChecklist { get; }
        ISingleModuleChecklist ManualChecklist { get; }

        Task InitializeAsync(CancellationToken cancellationToken);
        bool HasUnsavedData { get; }
        ExecutorResult GetExecutorResult();
        bool IsExpanded { get; }
        IModuleData ModuleData { get; }
        bool CanFinish { get; }
    }
}
