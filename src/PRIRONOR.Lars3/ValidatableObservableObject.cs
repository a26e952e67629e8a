using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace PRIRONOR.Lars3
{
  /// <summary>
  /// A view model whose properties live in a bag and are checked against their validation attributes on each set.
  /// A registered property is linked to the same-named property of a model: its value is written through to the
  /// model, whose setter checks it (an exception it throws becomes the property's error). GetErrors gives null for a
  /// property without errors.
  /// </summary>
  public abstract class ValidatableObservableObject : ObservableObject, INotifyDataErrorInfo
  {
    private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
    private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
    private readonly Dictionary<string, Func<object>> _fromModel = new Dictionary<string, Func<object>>();
    private readonly Dictionary<string, Action<object>> _toModel = new Dictionary<string, Action<object>>();
    private readonly Dictionary<string, Tuple<string, Type>> _dependencies = new Dictionary<string, Tuple<string, Type>>();
    private bool _checkingDependency;

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public bool HasErrors => _errors.Count > 0;

    public IEnumerable GetErrors(string propertyName)
    {
      return propertyName != null && _errors.TryGetValue(propertyName, out var errors) ? errors : null;
    }

    protected T GetProperty<T>([CallerMemberName] string propertyName = null)
    {
      return _values.TryGetValue(propertyName, out var value) && value is T typed ? typed : default(T);
    }

    protected T GetProperty<T>(Expression<Func<T>> property)
    {
      return GetProperty<T>(PropertyName(property));
    }

    protected void SetProperty<T>(T value, [CallerMemberName] string propertyName = null)
    {
      SetProperty(propertyName, (object)value);
    }

    protected void SetProperty<T>(Expression<Func<T>> property, T value)
    {
      SetProperty(PropertyName(property), (object)value);
    }

    [OverloadResolutionPriority(1)]
    protected void SetProperty(string propertyName, object value)
    {
      if (_values.TryGetValue(propertyName, out var old) && Equals(old, value))
        return;
      _values[propertyName] = value;
      ValidateProperty(propertyName, value);
      RaisePropertyChanged(propertyName);
    }

    /// <summary>
    /// The value is passed on as the model holds it: callers name T = string also for a model property of
    /// another type (003 TypeDataBaseActivityViewModel: SelectedSearchType, SelectedBalanceModel).
    /// </summary>
    protected void RegisterProperty<T>(object model, string propertyName)
    {
      RegisterProperty<object, object>(model, propertyName, value => value, value => value);
    }

    protected void RegisterProperty<TModel, TProperty>(TModel model, Expression<Func<TModel, TProperty>> property)
    {
      RegisterProperty<TProperty>(model, ((MemberExpression)property.Body).Member.Name);
    }

    /// <summary>
    /// Links the view model's property to the model's property of the same name; the two functions convert the
    /// view's value to the model's and back.
    /// </summary>
    protected void RegisterProperty<TModel, TView>(object model, string propertyName, Func<TView, TModel> toModel, Func<TModel, TView> toView)
    {
      var property = model.GetType().GetProperty(propertyName);
      _fromModel[propertyName] = () => toView((TModel)property.GetValue(model));
      _toModel[propertyName] = value => property.SetValue(model, toModel((TView)value));
      _values[propertyName] = _fromModel[propertyName]();
    }

    /// <summary>
    /// Ties two registered properties together: an exception of the given type from the model's setter of one is
    /// reported against both, and a valid value of one checks the other again.
    /// </summary>
    protected void RegisterPropertyDependency(string first, string second, Type exceptionType)
    {
      _dependencies[first] = Tuple.Create(second, exceptionType);
      _dependencies[second] = Tuple.Create(first, exceptionType);
    }

    /// <summary>
    /// Reloads the registered properties from their models and drops their errors.
    /// </summary>
    protected void ResetToModelValues()
    {
      foreach (var link in _fromModel)
      {
        _values[link.Key] = link.Value();
        if (_errors.Remove(link.Key))
          ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(link.Key));
        RaisePropertyChanged(link.Key);
      }
      RaisePropertyChanged(nameof(HasErrors));
    }

    /// <summary>
    /// Checks every property that carries validation attributes; returns whether all are valid.
    /// </summary>
    protected bool Validate()
    {
      foreach (var property in GetType().GetProperties().Where(p => p.GetCustomAttributes(typeof(ValidationAttribute), true).Any() && p.GetIndexParameters().Length == 0))
        ValidateProperty(property.Name, property.GetValue(this));
      return !HasErrors;
    }

    /// <summary>
    /// Checks one property's current value again, e.g. after a property it depends on changed; raiseChanged also
    /// tells the view that the property changed.
    /// </summary>
    protected void Validate<T>(Expression<Func<T>> property, bool raiseChanged)
    {
      var propertyName = PropertyName(property);
      ValidateProperty(propertyName, property.Compile()());
      if (raiseChanged)
        RaisePropertyChanged(propertyName);
    }

    protected void ClearError<T>(Expression<Func<T>> property)
    {
      ClearError(PropertyName(property));
    }

    /// <summary>
    /// Drops the errors of the property, e.g. when the check no longer applies.
    /// </summary>
    protected void ClearError(string propertyName)
    {
      if (_errors.Remove(propertyName))
      {
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        RaisePropertyChanged(nameof(HasErrors));
      }
    }

    /// <summary>
    /// Sets one error of the property from a check the view model makes itself.
    /// </summary>
    protected void SetError(string propertyName, string error)
    {
      _errors[propertyName] = new List<string> { error };
      ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
      RaisePropertyChanged(nameof(HasErrors));
    }

    private void ValidateProperty(string propertyName, object value)
    {
      var property = GetType().GetProperty(propertyName);
      if (property == null)
        return;
      var results = new List<ValidationResult>();
      Exception modelError = null;
      Validator.TryValidateProperty(value, new ValidationContext(this) { MemberName = propertyName }, results);
      if (results.Count == 0 && _toModel.TryGetValue(propertyName, out var toModel))
      {
        try
        {
          toModel(value);
        }
        catch (Exception exception)
        {
          modelError = exception.InnerException ?? exception;
          results.Add(new ValidationResult(modelError.Message));
        }
      }
      SetErrors(propertyName, results.Select(r => r.ErrorMessage).ToList());

      // A dependent property shares an error of the registered kind, and is checked again once this one is valid.
      if (!_checkingDependency && _dependencies.TryGetValue(propertyName, out var dependency))
      {
        _checkingDependency = true;
        try
        {
          if (modelError != null && dependency.Item2.IsInstanceOfType(modelError))
            SetErrors(dependency.Item1, new List<string> { modelError.Message });
          else if (modelError == null && _values.TryGetValue(dependency.Item1, out var other))
            ValidateProperty(dependency.Item1, other);
        }
        finally
        {
          _checkingDependency = false;
        }
      }
    }

    private void SetErrors(string propertyName, List<string> errors)
    {
      var had = _errors.ContainsKey(propertyName);
      if (errors.Count > 0)
        _errors[propertyName] = errors;
      else
        _errors.Remove(propertyName);
      if (had || errors.Count > 0)
      {
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        RaisePropertyChanged(nameof(HasErrors));
      }
    }
  }
}
