using System.Collections.Generic;
using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
  /// <summary>
  /// Stores information of an observable information object.
  /// </summary>
  public class MultipleValidatableProperty : MultipleValidatablePropertyBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MultipleValidatableProperty"/> class.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    /// <param name="properties">A list of properties.</param>
    public MultipleValidatableProperty(string propertyName, IReadOnlyList<IValidatableDataProperty> properties) : base(propertyName, properties)
    {
    }
  }

  /// <summary>
  /// Stores information of an observable information object.
  /// </summary>
  public abstract class MultipleValidatablePropertyBase : ObservableObject, IMultipleValidatableProperty
  {
    #region Private DataMembers
    /// <summary>
    /// The list is held as given and is not copied. Items are subscribed once, in the constructor.
    /// </summary>
    private readonly IReadOnlyList<IValidatableDataProperty> _properties;
    #endregion

    #region Public Members
    /// <summary>
    /// Gets the property name.
    /// </summary>
    public string PropertyName { get; }

    /// <summary>
    /// Gets a value whether the object has unsaved data.
    /// </summary>
    public virtual bool HasUnsavedData
    {
      get
      {
        // True as soon as any child property has unsaved data. An empty list gives false.
        foreach (var property in Properties)
        {
          if (property.HasUnsavedData)
          {
            return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Gets a value whether the object has errors.
    /// </summary>
    public virtual bool HasErrors
    {
      get
      {
        // True as soon as any child property has errors. An empty list gives false.
        foreach (var property in Properties)
        {
          if (property.HasErrors)
          {
            return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Gets a list of properties.
    /// </summary>
    public virtual IReadOnlyList<IValidatableDataProperty> Properties
    {
      get { return _properties; }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Initializes a new instance of the <see cref="MultipleValidatablePropertyBase"/> class.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    /// <param name="properties"></param>
    public MultipleValidatablePropertyBase(string propertyName, IReadOnlyList<IValidatableDataProperty> properties)
    {
      PropertyName = propertyName;
      _properties = properties;

      // Throws if properties is null. Each child change is passed on as a change of this object.
      foreach (var info in _properties)
      {
        info.PropertyChanged += Info_PropertyChanged;
      }
    }

    /// <inheritdoc />
    /// <summary>
    /// Resets the object to default values.
    /// </summary>
    public virtual void Reset()
    {
      foreach (var property in Properties)
      {
        property.Reset();
      }
    }
    #endregion

    private void Info_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Raised with the handler's own name rather than the child property's name, so listeners
      // only learn that something changed.
      RaisePropertyChanged(nameof(Info_PropertyChanged));
      RaisePropertyChanged(nameof(HasErrors));
      RaisePropertyChanged(nameof(HasUnsavedData));
    }
  }
}
