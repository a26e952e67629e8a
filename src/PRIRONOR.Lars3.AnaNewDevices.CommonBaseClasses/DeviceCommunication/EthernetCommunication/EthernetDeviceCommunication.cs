using System;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication.EthernetCommunication
{
    /// <summary>
    /// Provides a possibility to detect an Ethernet communication compatible device.
    /// This is not yet supported. Just a placeholder.
    /// </summary>
    public class EthernetDeviceCommunication : BaseDeviceCommunication
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetDeviceCommunication"/> class.
        /// </summary>
        /// <param name="core">Instance of Core.</param>
        public EthernetDeviceCommunication(ICore core) : base(core)
        {
            // Base constructor already rejects null core.
            if(core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }
        }
        #endregion
        #region Public functionality
        /// <summary>
        /// Checks if a device is compatible with the Ethernet Communication plugin. Only Placeholder.
        /// </summary>
        /// <returns>Returns always false.</returns>
        public override bool IsDeviceDetected()
        {
            // This type never reports a detected device.
            return false;
        }
        #endregion
    }
}
