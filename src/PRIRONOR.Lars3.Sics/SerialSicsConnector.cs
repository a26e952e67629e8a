using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// A SICS connector that tries serial ports with one line setting.
    /// </summary>
    public abstract class SerialSicsConnector : SicsConnectorBase
    {
        protected SerialSicsConnector(ISerialInterfaceTapService tapService)
            : base(tapService)
        {
        }

        public override bool RequiresConfiguration => false;

        protected virtual int Baudrate => 9600;

        protected virtual Handshake Handshake => Handshake.XOnXOff;

        /// <summary>
        /// The names of the ports to try.
        /// </summary>
        protected abstract IEnumerable<string> PortNames();

        protected override IEnumerable<ISerialInterface> CreateInterfaces()
        {
            foreach (var portName in PortNames())
            {
                yield return new ComPortInterface(portName, Handshake) { Baudrate = Baudrate };
            }
        }

        /// <summary>
        /// The serial ports that belong to USB devices (USB balances show up as virtual serial
        /// ports). Only Windows tells them apart; elsewhere the ACM ports count as USB.
        /// </summary>
        protected static IList<string> UsbPortNames()
        {
            var result = new List<string>();
            try
            {
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                {
                    return SerialPort.GetPortNames().Where(name => name.Contains("ttyACM") || name.Contains("ttyUSB")).ToList();
                }

                using (var entities = new ManagementClass("Win32_PnPEntity"))
                {
                    foreach (var entity in entities.GetInstances())
                    {
                        var deviceId = entity.GetPropertyValue("DeviceID")?.ToString() ?? "";
                        var caption = entity.GetPropertyValue("Caption")?.ToString() ?? "";
                        int start = caption.LastIndexOf("(COM", StringComparison.Ordinal);
                        if (deviceId.StartsWith("USB", StringComparison.OrdinalIgnoreCase) && start >= 0 && caption.EndsWith(")"))
                        {
                            result.Add(caption.Substring(start + 1, caption.Length - start - 2));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // No device enumeration available: no USB ports are known.
            }

            return result;
        }

        /// <summary>
        /// The serial ports that are not USB ports.
        /// </summary>
        protected static IEnumerable<string> Rs232PortNames()
        {
            string[] all;
            try
            {
                all = SerialPort.GetPortNames();
            }
            catch (Exception)
            {
                return new string[0];
            }

            var usb = UsbPortNames();
            return all.Where(name => !usb.Contains(name)).ToList();
        }
    }
}
