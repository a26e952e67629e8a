/*
 * Describes a runnable unit that exposes its current activity and path, and that steps back when
 * CanBack allows.
 */
using System.Threading.Tasks;
using System.ComponentModel;

namespace PRIRONOR.Lars3
{
  public interface IExecutable : IDataProducer, ICompletable, INamed, IResultProvider, IInitializable, ICancelable, INotifyPropertyChanged
  {
    Activity.IActivity CurrentActivity { get; }
    Task BackAsync();
    bool CanBack { get; }
    string CurrentPath { get; }
  }
}
