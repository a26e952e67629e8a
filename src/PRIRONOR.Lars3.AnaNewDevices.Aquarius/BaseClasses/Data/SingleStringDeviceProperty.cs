using System;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data
{
    /// <summary>
    /// Validatable wrapper of a string based device property, as the modify data activities and
    /// the counters show it.
    /// </summary>
    public class SingleStringDeviceProperty : SingleStringBaseDeviceProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleStringDeviceProperty"/> class.
        /// </summary>
        /// <param name="property">The wrapped device property.</param>
        /// <param name="propertyAddress">The fixed address; used when no address method is given.</param>
        /// <param name="propertyAddressMethod">Builds the address from the module number; may be null.</param>
        /// <param name="moduleNumber">The number of the module (1-based).</param>
        public SingleStringDeviceProperty(DeviceBaseProperty property, string propertyAddress = "", Func<int, string> propertyAddressMethod = null, int moduleNumber = 1)
            : base(property, propertyAddress, propertyAddressMethod, moduleNumber)
        {
        }
    }
}
