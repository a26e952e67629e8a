using System;
using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
    /// <summary>
    /// Stores information about a validatable system and user date property.
    /// </summary>
    public abstract class SingleDateBaseProperty : ValidatableObservableObject, IValidatableDataProperty
    {
        private readonly DateProperty _property;

        /// <summary>
        /// Gets the name of the date property.
        /// </summary>
        public string PropertyName
        {
            get { return _property.PropertyName; }
        }

        /// <summary>
        /// Gets a value whether this property has unsaved data.
        /// </summary>
        public bool HasUnsavedData
        {
            // Compared by value as nullable DateTime. Both values null counts as no unsaved data.
            get { return NewValue != _property.DefaultValue; }
        }

        /// <summary>
        /// Gets the specific date property.
        /// </summary>
        public DateProperty Property
        {
            get { return _property; }
        }

        /// <summary>
        /// Gets or sets the new value.
        /// </summary>
        public DateTime? NewValue
        {
            get => GetProperty<DateTime?>();
            set
            {
                // The extra RaisePropertyChanged sends a second notification after SetProperty.
                SetProperty(nameof(NewValue), value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleDateBaseProperty"/> class.
        /// </summary>
        /// <param name="dateInfo"></param>
        /// <exception cref="ArgumentNullException">When dateInfo is null.</exception>
        public SingleDateBaseProperty(DateProperty dateInfo)
        {
            if (dateInfo == null)
            {
                throw new ArgumentNullException(nameof(dateInfo));
            }
            _property = dateInfo;
            // NewValue is backed by the model property registered here.
            RegisterProperty<DateTime?>(_property, nameof(NewValue));
        }

        /// <summary>
        /// Resets the property to its default value.
        /// </summary>
        public void Reset()
        {
            // With no default, the model is first set to the current time, then reset again below.
            if (!Property.DefaultValue.HasValue)
            {
                _property.NewValue = DateTime.Now;
                ResetToModelValues();
            }
            // Always reset afterwards, so the view values end up matching the model's reset state.
            _property.Reset(); // If the property has changed during editing it has to be reset.
            ResetToModelValues();
        }
    }
}
