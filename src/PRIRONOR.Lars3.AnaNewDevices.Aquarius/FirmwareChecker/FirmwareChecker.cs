/*
 * Reads the main device's firmware version property and reports whether it is at least 2.0.0.0.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;


namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker
{
    public class FirmwareChecker : IFirmwareChecker
    {
        #region Fields

        private readonly IDeviceCommunication _deviceCommunication;

        #endregion

        #region Constructor

        public FirmwareChecker(IDeviceCommunication deviceCommunication)
        {
            if (deviceCommunication == null)
                throw new ArgumentNullException("deviceCommunication");
            _deviceCommunication = deviceCommunication;
        }

        #endregion

        #region IFirmwareChecker Members

        public async Task<bool> FirmwareIsV2AndAbove(CancellationToken cancellationToken)
        {
            if (_deviceCommunication == null)
            {
                return false;
            }
            // The property value is cast to string and parsed as a Version, so a value that is not
            // a string, is null or cannot be parsed throws instead of returning false.
            Version firmware = new Version((string)await _deviceCommunication.GetProperty(cancellationToken, AquariusConstants.MainDeviceFirmwareVersionPropertyAddress)); 
            var versionToCompare = "2.0.0.0";
            var version = new Version(versionToCompare);
            return firmware.CompareTo(version) >= 0;
        }
        #endregion
    }
}
