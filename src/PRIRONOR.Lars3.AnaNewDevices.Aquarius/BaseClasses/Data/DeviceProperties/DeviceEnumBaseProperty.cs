using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties
{
    /// <summary>
    /// A device property whose values are chosen from an enum. The chosen member is
    /// <see cref="NewSelectedValue"/>; its name (its number, where the device stores an int) becomes
    /// the string new value.
    /// </summary>
    public abstract class DeviceEnumBaseProperty : DeviceBaseProperty
    {
        private Enum _newSelectedValue;

        /// <summary>
        /// Gets the member selected after a reset.
        /// </summary>
        public Enum DefaultSelectedValue { get; }

        /// <summary>
        /// Gets a value whether the property is shown.
        /// </summary>
        public bool IsVisible { get; }

        /// <summary>
        /// Gets the members offered for selection; all members of the enum by default.
        /// </summary>
        public virtual ObservableCollection<Enum> EnumList
        {
            get { return new ObservableCollection<Enum>(Enum.GetValues(DefaultSelectedValue.GetType()).Cast<Enum>()); }
        }

        /// <summary>
        /// Gets or sets the selected member. The member is checked by <see cref="CheckEnumValue"/>
        /// (which throws <see cref="ArgumentException"/> for a member that may not be chosen) and
        /// its name (its number, where the device stores an int) is entered as new value.
        /// </summary>
        public Enum NewSelectedValue
        {
            get { return _newSelectedValue; }
            set
            {
                if (value != null)
                {
                    CheckEnumValue(value);
                }
                _newSelectedValue = value;
                RaisePropertyChanged();
                if (value != null)
                {
                    NewValue = PropertyType == typeof(int) ? Convert.ToInt32(value).ToString() : value.ToString();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceEnumBaseProperty"/> class.
        /// </summary>
        /// <param name="propertyNameKey">The translation key of the property name.</param>
        /// <param name="defaultSelectedValue">The member selected after a reset.</param>
        /// <param name="isVisible">True if the property should be visible.</param>
        protected DeviceEnumBaseProperty(string propertyNameKey, Enum defaultSelectedValue, bool isVisible = true)
            : base(propertyNameKey, defaultSelectedValue?.ToString(), null, typeof(string))
        {
            if (defaultSelectedValue == null)
            {
                throw new ArgumentNullException(nameof(defaultSelectedValue));
            }
            DefaultSelectedValue = defaultSelectedValue;
            IsVisible = isVisible;
            _newSelectedValue = defaultSelectedValue;
        }

        /// <summary>
        /// Selects the member whose name is given; a text that names no member leaves the selection
        /// unchanged.
        /// </summary>
        /// <param name="stringValue">The member name.</param>
        public virtual void UpdateNewSelectedValue(string stringValue)
        {
            object value;
            if (stringValue != null && Enum.TryParse(DefaultSelectedValue.GetType(), stringValue, out value))
            {
                NewSelectedValue = (Enum)value;
            }
        }

        /// <summary>
        /// Takes the device value as current value and selects the member it names.
        /// </summary>
        /// <param name="value">The value read from the device.</param>
        public override void UpdateCurrentAndDefaultValue(string value)
        {
            base.UpdateCurrentAndDefaultValue(value);
            UpdateNewSelectedValue(value);
        }

        /// <summary>
        /// Sets the new value back to the default and selects the default member.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            _newSelectedValue = DefaultSelectedValue;
            RaisePropertyChanged(nameof(NewSelectedValue));
        }

        /// <summary>
        /// Checks a member before it is selected; throws <see cref="ArgumentException"/> when it may
        /// not be chosen. Every member is allowed by default.
        /// </summary>
        /// <param name="value">The member to check.</param>
        protected virtual void CheckEnumValue(Enum value)
        {
        }

        /// <summary>
        /// Finds the member of <typeparamref name="T"/> whose display name (its Display attribute,
        /// else its name) or number equals the given text.
        /// </summary>
        /// <typeparam name="T">The enum type.</typeparam>
        /// <param name="displayName">The text to look up.</param>
        /// <returns>The member.</returns>
        /// <exception cref="ArgumentException">No member has that display name.</exception>
        protected static T GetEnumFromDisplayName<T>(string displayName) where T : struct, Enum
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var member = (T)field.GetValue(null);
                var display = field.GetCustomAttribute<DisplayAttribute>();
                var name = display != null ? display.GetName() : field.Name;
                if (string.Equals(name, displayName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(field.Name, displayName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Convert.ToInt64(member).ToString(), displayName))
                {
                    return member;
                }
            }
            throw new ArgumentException("No member of " + typeof(T).Name + " is named '" + displayName + "'.", nameof(displayName));
        }
    }
}
