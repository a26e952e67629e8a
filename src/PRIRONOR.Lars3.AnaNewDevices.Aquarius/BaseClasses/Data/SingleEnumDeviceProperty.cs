using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data
{
    /// <summary>
    /// Validatable wrapper of an enum based device property. The view binds the offered members to
    /// <see cref="EnumList"/> and the choice to <see cref="NewSelectedValue"/>.
    /// </summary>
    public class SingleEnumDeviceProperty : SingleStringBaseDeviceProperty
    {
        private readonly DeviceEnumBaseProperty _property;

        /// <summary>
        /// Gets the members offered for selection.
        /// </summary>
        public ObservableCollection<Enum> EnumList
        {
            get { return _property.EnumList; }
        }

        /// <summary>
        /// Gets a value whether the property is shown.
        /// </summary>
        public bool IsVisible
        {
            get { return _property.IsVisible; }
        }

        /// <summary>
        /// Gets or sets the selected member; the new value becomes the one the selection entered.
        /// </summary>
        public Enum NewSelectedValue
        {
            get => GetProperty<Enum>();
            set
            {
                SetProperty(nameof(NewSelectedValue), value);
                RaisePropertyChanged();
                NewValue = DeviceProperty.NewValue;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleEnumDeviceProperty"/> class.
        /// </summary>
        /// <param name="property">The wrapped enum device property.</param>
        /// <param name="propertyAddress">The fixed address; used when no address method is given.</param>
        /// <param name="propertyAddressMethod">Builds the address from the module number; may be null.</param>
        /// <param name="moduleNumber">The number of the module (1-based).</param>
        public SingleEnumDeviceProperty(DeviceEnumBaseProperty property, string propertyAddress = "", Func<int, string> propertyAddressMethod = null, int moduleNumber = 1)
            : base(property, propertyAddress, propertyAddressMethod, moduleNumber)
        {
            _property = property;
            // NewSelectedValue is backed by the model property registered here.
            RegisterProperty<Enum>(_property, nameof(NewSelectedValue));
        }
    }
}
