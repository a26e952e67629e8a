using System;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
    /// <summary>
    /// Stores information about a validatable string based system and user property. The view binds
    /// to <see cref="NewValue"/>; the value goes to the wrapped <see cref="StringBaseProperty"/>,
    /// whose check decides whether it is valid.
    /// </summary>
    public abstract class SingleStringBaseProperty : ValidatableObservableObject, IValidatableDataProperty
    {
        private readonly StringBaseProperty _property;

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        public string PropertyName
        {
            get { return _property.PropertyName; }
        }

        /// <summary>
        /// Gets the value currently stored on the device.
        /// </summary>
        public string CurrentValue
        {
            get { return _property.CurrentValue; }
        }

        /// <summary>
        /// Gets a value whether this property has unsaved data: the value entered here or the value
        /// the wrapped property took (e.g. from a selection) differs from the default.
        /// </summary>
        public bool HasUnsavedData
        {
            get { return NewValue != _property.DefaultValue || _property.HasUnsavedData; }
        }

        /// <summary>
        /// Gets the wrapped property.
        /// </summary>
        public StringBaseProperty Property
        {
            get { return _property; }
        }

        /// <summary>
        /// Gets or sets the new value.
        /// </summary>
        public string NewValue
        {
            get => GetProperty<string>();
            set
            {
                SetProperty(nameof(NewValue), value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleStringBaseProperty"/> class.
        /// </summary>
        /// <param name="property">The wrapped property.</param>
        /// <exception cref="ArgumentNullException">When property is null.</exception>
        protected SingleStringBaseProperty(StringBaseProperty property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }
            _property = property;
            // NewValue is backed by the model property registered here.
            RegisterProperty<string>(_property, nameof(NewValue));
        }

        /// <summary>
        /// Resets the property to its default value.
        /// </summary>
        public virtual void Reset()
        {
            _property.Reset();
            ResetToModelValues();
        }
    }
}
