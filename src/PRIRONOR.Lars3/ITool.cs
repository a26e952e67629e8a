/*
 * A tool is a model that starts asynchronously with cancellation, stops synchronously and reports
 * Started or Stopped; IViewModel requires only a name.
 */
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3
{
  public enum ToolState
  {
    Started,
    Stopped
  }

  public interface IViewModel
  {
    string Name { get; }
  }

  public interface ITool : INotifyPropertyChanged, IModel
  {
    string DisplayName { get; }

    ToolState ToolState { get; }

    Task Start(CancellationToken cancellationToken);

    void Stop();
  }
}
