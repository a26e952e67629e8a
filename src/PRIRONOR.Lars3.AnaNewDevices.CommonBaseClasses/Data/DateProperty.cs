using System;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
    /// <summary>
    /// Stores a date based system or user property: the value a reset returns to (default, may be
    /// empty) and the value being entered (new). Derived classes check new values by overriding
    /// <see cref="CheckValue"/>.
    /// </summary>
    public class DateProperty : ObservableObject, IObservableDataProperty
    {
        private DateTime? _newValue;

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// Gets the value a reset returns to; null when the property has no default.
        /// </summary>
        public DateTime? DefaultValue { get; }

        /// <summary>
        /// Gets or sets the value being entered. A value that <see cref="CheckValue"/> rejects throws
        /// <see cref="ArgumentException"/> and is not stored.
        /// </summary>
        public DateTime? NewValue
        {
            get { return _newValue; }
            set
            {
                CheckValue(value);
                _newValue = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DateProperty"/> class.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="defaultValue">The value a reset returns to; null for none.</param>
        public DateProperty(string propertyName, DateTime? defaultValue)
        {
            PropertyName = propertyName;
            DefaultValue = defaultValue;
            _newValue = defaultValue;
        }

        /// <summary>
        /// Sets the new value back to the default value. The default value is not checked.
        /// </summary>
        public virtual void Reset()
        {
            _newValue = DefaultValue;
            RaisePropertyChanged(nameof(NewValue));
        }

        /// <summary>
        /// Checks a new value; throws <see cref="ArgumentException"/> with the reason when the value
        /// is not allowed. Any value is allowed by default.
        /// </summary>
        /// <param name="value">The value to check.</param>
        protected virtual void CheckValue(DateTime? value)
        {
        }
    }
}
