// Stand-in for the maker's Usb library (namespace Usb: the static Usb.GetUsbDevice lookup and DeviceProperties),
// written from this program's calls; not the library.
// It lists the USB devices of this machine with a given vendor and product id (Linux: /sys/bus/usb/devices,
// with the serial port each interface provides), plus the devices a simulated instrument has attached in this process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Usb
{
    /// <summary>
    /// One USB device (or one interface of it) found by <see cref="Usb.GetUsbDevice"/>.
    /// </summary>
    public class DeviceProperties
    {
        /// <summary>Vendor id.</summary>
        public uint Vid { get; set; }

        /// <summary>Product id.</summary>
        public uint Pid { get; set; }

        /// <summary>Interface number (MI) of a composite device; null for the device itself.</summary>
        public uint? Mi { get; set; }

        /// <summary>The serial port the device provides (e.g. COM3 or /dev/ttyACM0), or null.</summary>
        public string ComPort { get; set; }
    }

    /// <summary>
    /// Looks up USB devices by vendor and product id.
    /// </summary>
    public static class Usb
    {
        private static readonly object SyncRoot = new object();
        private static readonly List<DeviceProperties> AttachedDevices = new List<DeviceProperties>();

        /// <summary>
        /// Root of the Linux USB device tree; another root lets a test describe a machine.
        /// </summary>
        public static string SysfsRoot { get; set; } = "/sys/bus/usb/devices";

        /// <summary>
        /// Plugs in a simulated device: it is found until <see cref="Detach"/> removes it.
        /// </summary>
        public static void Attach(DeviceProperties device)
        {
            if (device == null)
                throw new ArgumentNullException(nameof(device));
            lock (SyncRoot)
                AttachedDevices.Add(device);
        }

        /// <summary>
        /// Unplugs a simulated device.
        /// </summary>
        public static void Detach(DeviceProperties device)
        {
            lock (SyncRoot)
                AttachedDevices.Remove(device);
        }

        /// <summary>
        /// Adds to <paramref name="devices"/> every device with the given vendor and product id. With
        /// <paramref name="withComPortOnly"/> only devices that provide a serial port are listed; with
        /// <paramref name="mi"/> only that interface of a composite device.
        /// </summary>
        public static void GetUsbDevice(uint vid, uint pid, ref List<DeviceProperties> devices, bool withComPortOnly = false, uint? mi = null)
        {
            if (devices == null)
                devices = new List<DeviceProperties>();

            var found = new List<DeviceProperties>();
            lock (SyncRoot)
                found.AddRange(AttachedDevices);
            found.AddRange(ReadSysfs());

            foreach (var device in found)
            {
                if (device.Vid != vid || device.Pid != pid)
                    continue;
                if (mi.HasValue && device.Mi != mi)
                    continue;
                if (withComPortOnly && string.IsNullOrEmpty(device.ComPort))
                    continue;
                devices.Add(device);
            }
        }

        /// <summary>
        /// Reads the devices and their interfaces from the Linux device tree; empty elsewhere.
        /// </summary>
        private static IEnumerable<DeviceProperties> ReadSysfs()
        {
            var result = new List<DeviceProperties>();
            if (!Directory.Exists(SysfsRoot))
                return result;

            foreach (var deviceDir in Directory.GetDirectories(SysfsRoot))
            {
                var vid = ReadHex(Path.Combine(deviceDir, "idVendor"));
                var pid = ReadHex(Path.Combine(deviceDir, "idProduct"));
                if (vid == null || pid == null)
                    continue;

                var interfaces = Directory.GetDirectories(deviceDir)
                    .Where(d => File.Exists(Path.Combine(d, "bInterfaceNumber")))
                    .ToList();
                if (interfaces.Count == 0)
                {
                    result.Add(new DeviceProperties { Vid = vid.Value, Pid = pid.Value });
                    continue;
                }
                foreach (var interfaceDir in interfaces)
                {
                    result.Add(new DeviceProperties
                    {
                        Vid = vid.Value,
                        Pid = pid.Value,
                        Mi = ReadHex(Path.Combine(interfaceDir, "bInterfaceNumber")),
                        ComPort = FindTty(interfaceDir)
                    });
                }
            }
            return result;
        }

        private static string FindTty(string interfaceDir)
        {
            // ACM devices list their port under tty/, serial converters as a ttyUSBn folder.
            var ttyDir = Path.Combine(interfaceDir, "tty");
            if (Directory.Exists(ttyDir))
            {
                var name = Directory.GetDirectories(ttyDir).Select(Path.GetFileName).FirstOrDefault();
                if (name != null)
                    return "/dev/" + name;
            }
            var ttyUsb = Directory.GetDirectories(interfaceDir, "tty*").Select(Path.GetFileName).FirstOrDefault(n => n != "tty");
            return ttyUsb == null ? null : "/dev/" + ttyUsb;
        }

        private static uint? ReadHex(string file)
        {
            try
            {
                if (!File.Exists(file))
                    return null;
                uint value;
                return uint.TryParse(File.ReadAllText(file).Trim(), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value)
                    ? value
                    : (uint?)null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
