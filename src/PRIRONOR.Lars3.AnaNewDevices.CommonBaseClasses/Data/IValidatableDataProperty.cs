/*
 * An observable data property that reports validation errors, tracks unsaved changes and can reset
 * them.
 */
using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
  public interface IValidatableDataProperty : IObservableDataProperty, INotifyDataErrorInfo
  {
    bool HasUnsavedData { get; }
    void Reset();
    string PropertyName { get; }
  }
}
