using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
    /// <summary>
    /// Stores a system or user property whose values are chosen from an enum. The chosen member is
    /// <see cref="NewSelectedValue"/>; its name becomes the string <see cref="StringBaseProperty.NewValue"/>,
    /// which derived classes may map to the text the device stores.
    /// </summary>
    public abstract class EnumBaseProperty : StringBaseProperty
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
        /// Gets or sets the selected member. Selecting a member enters its name as new value.
        /// </summary>
        public Enum NewSelectedValue
        {
            get { return _newSelectedValue; }
            set
            {
                if (Equals(value, _newSelectedValue)) return;
                _newSelectedValue = value;
                RaisePropertyChanged();
                if (value != null)
                {
                    NewValue = value.ToString();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumBaseProperty"/> class.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="enumDefaultSelectedValue">The member selected after a reset.</param>
        /// <param name="isVisible">True if the property should be visible, false otherwise.</param>
        protected EnumBaseProperty(string propertyName, Enum enumDefaultSelectedValue, bool isVisible = true)
            : base(propertyName, enumDefaultSelectedValue == null ? null : enumDefaultSelectedValue.ToString(), null)
        {
            if (enumDefaultSelectedValue == null)
            {
                throw new ArgumentNullException(nameof(enumDefaultSelectedValue));
            }
            DefaultSelectedValue = enumDefaultSelectedValue;
            IsVisible = isVisible;
            _newSelectedValue = enumDefaultSelectedValue;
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
        /// Sets the new value back to the default and selects the default member.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            _newSelectedValue = DefaultSelectedValue;
            RaisePropertyChanged(nameof(NewSelectedValue));
        }
    }
}
