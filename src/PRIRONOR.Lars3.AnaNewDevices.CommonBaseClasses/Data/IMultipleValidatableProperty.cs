/*
 * Groups several validatable properties under one property name, with error and unsaved-data flags
 * and a reset for the group.
 */
using System.ComponentModel;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
  public interface IMultipleValidatableProperty : INotifyPropertyChanged
  {
    bool HasErrors { get; }
    bool HasUnsavedData { get; }
    void Reset();
    string PropertyName { get; }
    IReadOnlyList<IValidatableDataProperty> Properties { get; }
  }
}
