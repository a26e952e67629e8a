// Stand-in for the maker's DeviceAdapter library (namespace DeviceAdapter), the PC side driver of the
// InMotion autosampler: the exception and the data structures it hands to the InMotion service,
// written from the service's calls; not the library. The instrument behind it is the simulated one
// in stubs/CInMotionServiceDLL.
using System;

namespace DeviceAdapter
{
    /// <summary>
    /// Error of a device call. A command the instrument rejects carries the text
    /// "eErrorCode_Autosampler_CommandDenied, MsgId:&lt;hex id&gt;, Code:&lt;result&gt;", which
    /// InMotionError.handleException parses.
    /// </summary>
    public class CDeviceAdapterException : Exception
    {
        public CDeviceAdapterException(string message) : base(message)
        {
        }

        /// <summary>
        /// True once the caller has handled the exception with finalize.
        /// </summary>
        public bool Finalized { get; private set; }

        /// <summary>
        /// Marks the exception as handled; the caller has turned it into its own error.
        /// </summary>
        public void finalize()
        {
            Finalized = true;
        }

        /// <summary>
        /// Builds the exception of a rejected command.
        /// </summary>
        public static CDeviceAdapterException CommandDenied(uint msgId, uint code)
        {
            return new CDeviceAdapterException("eErrorCode_Autosampler_CommandDenied, MsgId:" + msgId.ToString("X") + ", Code:" + code);
        }
    }

    /// <summary>
    /// A message of the instrument: the reply to a command or a notification. m_result is the
    /// command result (0 and 1 accept), m_params the values of the message.
    /// </summary>
    public class ModernTimesMessage
    {
        public uint m_msgId;
        public uint m_result;
        public uint[] m_params = new uint[0];
        public DateTime m_received = DateTime.UtcNow;

        public ModernTimesMessage()
        {
        }

        public ModernTimesMessage(uint msgId, uint result, params uint[] parameters)
        {
            m_msgId = msgId;
            m_result = result;
            m_params = parameters ?? new uint[0];
        }
    }

    /// <summary>
    /// Option boards and accessories; m_availableOptions holds one bit per function board (KF
    /// board 0x01, oven power board 0x02, PX function board 0x04), m_nofPumps counts pump outputs
    /// (two per pump).
    /// </summary>
    public class ModernTimesOptions
    {
        public byte m_availableOptions;
        public int m_boardInSlot0;
        public int m_boardInSlot1;
        public int m_boardRevisionInSlot0;
        public int m_boardRevisionInSlot1;
        public int m_nofCoverUps;
        public int m_nofPumps;
        public int m_nofStirrers;
    }

    /// <summary>
    /// Fatal error of the instrument (reason, source and detail numbers).
    /// </summary>
    public class ModernTimesFatalError
    {
        public uint m_reason;
        public uint m_source;
        public uint m_details;
    }

    public class ModernTimesTowerTypeInfo
    {
        public bool m_bTowerAvailable;
        public int m_towerType;
        public int m_towerOrientation;
    }

    /// <summary>
    /// The mounted rack; m_beakerHeight is the beaker height set for tower A in tenths of a mm.
    /// </summary>
    public class ModernTimesRackInfo
    {
        public bool m_rackPresent;
        public uint m_rackType;
        public uint m_rackValid;
        public uint m_nofRows;
        public uint m_nofReachableBeakers;
        public uint m_beakerHeight;
    }

    public class FirmwareInformation
    {
        public uint majorVersion;
        public uint minorVersion;
    }

    /// <summary>
    /// Typification and production data of the instrument.
    /// </summary>
    public class ModernTimesInstrumentInfo
    {
        public string m_deviceId = "";
        public string m_serialNumber = "";
        public uint m_deviceType;
        public uint m_devicePlatform;
        public string m_hardwareVersion = "";
        public string m_productionDate = "";
    }

    /// <summary>
    /// Result of a barcode or RFID read: m_result is the sample reader result (1 success), m_data
    /// the text read.
    /// </summary>
    public class ModernTimesSampleReaderData
    {
        public uint m_result;
        public string m_data = "";
    }
}
