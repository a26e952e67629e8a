using System.Threading.Tasks;

namespace PRIRONOR.Lars3
{
  /// <summary>
  /// Marks a model that a view model is made for (activities and tools).
  /// </summary>
  public interface IModel
  {
  }

  /// <summary>
  /// Creates activities by type and resolves their display names.
  /// </summary>
  public interface IActivityFactory
  {
    Activity.IActivity CreateActivity(System.Type type);
    string GetActivityDisplayName(System.Type type);
  }

  /// <summary>
  /// Implemented by anything that can hold data not yet saved.
  /// </summary>
  public interface IDataProducer
  {
    bool HasUnsavedData { get; }
  }

  public interface ICompletable
  {
    event System.EventHandler Completed;
  }

  public interface ICancelable
  {
    Task CancelAsync();
  }

  public interface IInitializable
  {
    Task InitializeAsync();
  }

}
