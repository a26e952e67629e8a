using System;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data
{
    /// <summary>
    /// Validatable wrapper of a <see cref="DeviceBaseProperty"/> together with the device property
    /// address it is read from and written to. The address is either fixed or built by a method
    /// from the module number, e.g. "Device.DDrive2.PistonStrokeCounter" for module 2.
    /// </summary>
    public abstract class SingleStringBaseDeviceProperty : SingleStringBaseProperty
    {
        private bool _selected;

        /// <summary>
        /// Gets the wrapped device property.
        /// </summary>
        public DeviceBaseProperty DeviceProperty { get; }

        /// <summary>
        /// Gets the method that builds the address from the module number; null when the address is fixed.
        /// </summary>
        public Func<int, string> PropertyAddressMethod { get; }

        /// <summary>
        /// Gets the number of the module (1-based) the property belongs to.
        /// </summary>
        public int ModuleNumber { get; }

        /// <summary>
        /// Gets the address of the device property.
        /// </summary>
        public string PropertyAddress { get; }

        /// <summary>
        /// Gets the translation key of the property name.
        /// </summary>
        public string PropertyNameKey
        {
            get { return DeviceProperty.PropertyNameKey; }
        }

        /// <summary>
        /// Gets the type of the value the device stores.
        /// </summary>
        public Type PropertyType
        {
            get { return DeviceProperty.PropertyType; }
        }

        /// <summary>
        /// Gets a value whether the property may be written to the device.
        /// </summary>
        public bool IsWritable
        {
            get { return DeviceProperty.IsWritable; }
        }

        /// <summary>
        /// Gets or sets whether the property is selected (e.g. a counter chosen for reset).
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (value != _selected)
                {
                    _selected = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleStringBaseDeviceProperty"/> class.
        /// </summary>
        /// <param name="property">The wrapped device property.</param>
        /// <param name="propertyAddress">The fixed address; used when no address method is given.</param>
        /// <param name="propertyAddressMethod">Builds the address from the module number; may be null.</param>
        /// <param name="moduleNumber">The number of the module (1-based).</param>
        protected SingleStringBaseDeviceProperty(DeviceBaseProperty property, string propertyAddress, Func<int, string> propertyAddressMethod, int moduleNumber)
            : base(property)
        {
            DeviceProperty = property;
            PropertyAddressMethod = propertyAddressMethod;
            ModuleNumber = moduleNumber;
            PropertyAddress = propertyAddressMethod != null ? propertyAddressMethod(moduleNumber) : propertyAddress;
        }

        /// <summary>
        /// Takes the value read from the device as current value.
        /// </summary>
        /// <param name="value">The value the device returned.</param>
        public void UpdateCurrentValueFromDevice(object value)
        {
            DeviceProperty.UpdateCurrentValueFromDevice(value);
            RaisePropertyChanged(nameof(CurrentValue));
        }
    }
}
