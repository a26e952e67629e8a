using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace PRIRONOR.Lars3
{
  /// <summary>
  /// Base of the models and view models: raises PropertyChanged for the property named.
  /// </summary>
  public abstract class ObservableObject : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void RaisePropertyChanged<T>(Expression<Func<T>> property)
    {
      RaisePropertyChanged(PropertyName(property));
    }

    /// <summary>
    /// An empty property name tells the listeners that every property may have changed.
    /// </summary>
    public void RaiseAllPropertiesChanged()
    {
      RaisePropertyChanged(string.Empty);
    }

    protected static string PropertyName<T>(Expression<Func<T>> property)
    {
      return ((MemberExpression)property.Body).Member.Name;
    }
  }
}
