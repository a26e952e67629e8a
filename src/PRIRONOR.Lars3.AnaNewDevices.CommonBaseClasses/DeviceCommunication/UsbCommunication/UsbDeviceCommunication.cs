using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.SevenServiceUsbConnector;
using Usb;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication.UsbCommunication
{
    /// <summary>
    /// Provides a possibility to detect a Usb communication compatible device.
    /// </summary>
    public class UsbDeviceCommunication : BaseDeviceCommunication
    {
        #region Private fields
        private readonly string _vid;
        private readonly string _pid;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="UsbDeviceCommunication"/> class.
        /// </summary>
        /// <param name="core">Instance of Core.</param>
        /// <exception cref="ArgumentNullException">When core is null.</exception>
        public UsbDeviceCommunication(ICore core) : base(core)
        {
            // Base constructor already rejects null core, so this check is never reached with
            // null.
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }
            try
            {
                // First throws when no connector of the SevenServiceUsbConnector type is listed.
                // The empty catch then leaves VID and PID null.
                var connectorInfo = core.Context.DeviceInfo.ConnectorInfos.First(x => x.Type == typeof(SevenServiceUsbConnector).FullName);
                _vid = connectorInfo.GetParameter("VID");
                _pid = connectorInfo.GetParameter("PID");
            }
            catch { }
        }
        #endregion

        #region Public functionality

        /// <summary>
        /// Checks if a device is compatible with the Usb Communication plugin.
        /// </summary>
        /// <returns>True if the device is compatible, false otherwise.</returns>
        public override bool IsDeviceDetected()
        {
            var propertiesList = new List<DeviceProperties>();
            if (_vid == null || _pid == null)
            {
                return false;
            }
            // VID and PID are read as hex text without a prefix, so "1A2B" parses as 0x1A2B. A
            // non-hex value throws here instead of returning false.
            Usb.Usb.GetUsbDevice(uint.Parse(_vid, NumberStyles.AllowHexSpecifier), uint.Parse(_pid, NumberStyles.AllowHexSpecifier), ref propertiesList);
            // Detection means at least one USB device with this VID and PID is attached.
            if (propertiesList.Count > 0)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
