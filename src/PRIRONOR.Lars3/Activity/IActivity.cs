using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Activity
{
  /// <summary>
  /// An activity step that can run on its own or within a workflow. It reports its result and
  /// whether it holds unsaved data.
  /// </summary>
  public interface IActivity : IModel, IDataProducer, INotifyPropertyChanged
  {
    event System.EventHandler Completed;

    string Name { get; }
    ExecutorResult Result { get; }

    /// <summary>
    /// signals the activity if it is standalone or part of a workflow
    /// because workflow can differ from each other due to usecases like service or final test
    /// </summary>
    bool IsPartOfAWorkflow { get; set; }

    /// <summary>
    /// remarksdefault is visible for lab user 
    /// but this member can be used to switch remarks visibility to internal Use only
    /// </summary>
    bool IsRemarkForInternalUseOnly { get; set; }
    /// <summary>
    /// Returns whether the configuration was accepted.
    /// </summary>
    bool SetConfiguration(object configuration);

    object GetConfiguration();

    Task InitializeAsync();

    Task ActivateAsync();

    /// <summary>
    /// Called after ActivateAsync has completed.
    /// </summary>
    Task ActivatedAsync();

    void Deactivate();

    Task CancelAsync();
  }

  /// <summary>
  /// Exposes open issues, along with summary flags for warnings and errors.
  /// </summary>
  public interface IPendingIssueProvider
  {
    ReadOnlyObservableCollection<Issue> Issues { get; }
    bool HasWarnings { get; }
    bool HasErrors { get; }
  }

  public interface IWorkflowConfiguratorActivity
  {
    object GetWorkflowConfiguration();
  }

}
