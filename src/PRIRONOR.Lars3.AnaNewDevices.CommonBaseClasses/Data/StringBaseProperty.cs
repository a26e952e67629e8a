namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
    /// <summary>
    /// Stores a string based system or user property: the value on the device (current), the value
    /// a reset returns to (default) and the value being entered (new). Derived classes check new
    /// values by overriding <see cref="CheckValue"/>.
    /// </summary>
    public abstract class StringBaseProperty : ObservableObject, IObservableDataProperty
    {
        private string _newValue;
        private string _currentValue;

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// Gets the value a reset returns to.
        /// </summary>
        public string DefaultValue { get; }

        /// <summary>
        /// Gets or sets the value currently stored on the device.
        /// </summary>
        public string CurrentValue
        {
            get { return _currentValue; }
            protected set
            {
                _currentValue = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the value being entered. A value that <see cref="CheckValue"/> rejects throws
        /// <see cref="System.ArgumentException"/> and is not stored.
        /// </summary>
        public virtual string NewValue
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
        /// Gets a value whether the new value differs from the default value.
        /// </summary>
        public bool HasUnsavedData
        {
            get { return NewValue != DefaultValue; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringBaseProperty"/> class.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="defaultValue">The value a reset returns to.</param>
        /// <param name="currentValue">The value currently stored on the device.</param>
        protected StringBaseProperty(string propertyName, string defaultValue, string currentValue)
        {
            PropertyName = propertyName;
            DefaultValue = defaultValue;
            _currentValue = currentValue;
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
        /// Checks a new value; throws <see cref="System.ArgumentException"/> with the reason when the
        /// value is not allowed. Any value is allowed by default.
        /// </summary>
        /// <param name="value">The value to check.</param>
        protected virtual void CheckValue(string value)
        {
        }
    }
}
