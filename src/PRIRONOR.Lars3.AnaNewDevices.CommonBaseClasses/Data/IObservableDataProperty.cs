using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
  /// <summary>
  /// A data property that tells its listeners when one of its values changes: the data properties
  /// themselves (e.g. <see cref="StringBaseProperty"/>) and the validatable wrappers the views bind
  /// to (<see cref="IValidatableDataProperty"/>).
  /// </summary>
  public interface IObservableDataProperty : INotifyPropertyChanged
  {
  }
}
