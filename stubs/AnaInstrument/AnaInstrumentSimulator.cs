// Stand-in for an analytical instrument serviced over USB through its service platform (see stubs/Lance): it
// plugs itself in as a USB device with a serial port, answers on that port, and keeps its service state, its
// properties and its files. The service done on the instrument's own terminal is driven by StartService and
// CompleteService, which write the service report from the instrument, the technician and the tasks done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PRIRONOR.Lance.Platform.Services;
using Usb;

namespace AnaInstrument
{
    /// <summary>
    /// A simulated instrument with a service platform.
    /// </summary>
    public class AnaInstrumentSimulator : IPlatformService, IDisposable
    {
        private readonly object _sync = new object();
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        private readonly List<string> _reports = new List<string>();
        private readonly DeviceProperties _usbDevice;
        private ServiceState _serviceState = ServiceState.Idle;
        private int _serviceCounter;

        public AnaInstrumentSimulator(InstrumentInfo info, uint vid, uint pid, string port)
        {
            Info = info ?? throw new ArgumentNullException(nameof(info));
            _usbDevice = new DeviceProperties { Vid = vid, Pid = pid, ComPort = port };
            _properties["applicationfolder.lars"] = ReportFolder;
        }

        /// <summary>What the instrument reports as its identification.</summary>
        public InstrumentInfo Info { get; }

        /// <summary>The serial port the instrument provides.</summary>
        public string Port => _usbDevice.ComPort;

        /// <summary>Folder on the instrument the service reports are written to.</summary>
        public string ReportFolder { get; } = "/SD Card/application/lars/";

        /// <summary>The technician in service mode, or null.</summary>
        public string ServiceUser { get; private set; }

        /// <summary>How often the link was closed by the host.</summary>
        public int CloseCount { get; private set; }

        /// <summary>Plugs the instrument in.</summary>
        public void Start()
        {
            PlatformServices.Register(Port, this);
            Usb.Usb.Attach(_usbDevice);
        }

        /// <summary>Unplugs the instrument.</summary>
        public void Stop()
        {
            Usb.Usb.Detach(_usbDevice);
            PlatformServices.Unregister(Port);
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>Defines or changes a property.</summary>
        public void SetProperty(string path, string value)
        {
            lock (_sync)
                _properties[path] = value;
        }

        /// <summary>The technician starts the service on the instrument's terminal.</summary>
        public void StartService()
        {
            lock (_sync)
            {
                if (_serviceState != ServiceState.ReadyForService)
                    throw new InvalidOperationException("The instrument is not ready for service.");
                _serviceState = ServiceState.ServiceInProgress;
            }
        }

        /// <summary>
        /// The technician ends the service on the terminal: the instrument writes a report naming itself,
        /// the technician and each task done, and returns its name.
        /// </summary>
        public string CompleteService(params string[] tasks)
        {
            lock (_sync)
            {
                if (_serviceState != ServiceState.ServiceInProgress)
                    throw new InvalidOperationException("No service is in progress.");
                var name = "ServiceReport_" + Info.SerialNumber + "_" + (++_serviceCounter) + ".txt";
                var report = new StringBuilder();
                report.AppendLine("Instrument: " + Info.ModelName);
                report.AppendLine("Serial number: " + Info.SerialNumber);
                report.AppendLine("Software: " + Info.SoftwareVersion);
                report.AppendLine("Technician: " + ServiceUser);
                foreach (var task in tasks ?? new string[0])
                    report.AppendLine("Done: " + task);
                report.AppendLine("Tasks: " + (tasks ?? new string[0]).Length);
                _files[ReportPath(name)] = Encoding.UTF8.GetBytes(report.ToString());
                _reports.Add(name);
                _serviceState = ServiceState.ServiceCompleted;
                return name;
            }
        }

        public InstrumentInfo GetInstrumentInfo()
        {
            return Info;
        }

        public bool EnterService(string userName)
        {
            lock (_sync)
            {
                if (string.IsNullOrWhiteSpace(userName))
                    return false;
                ServiceUser = userName;
                // A new service starts without the reports of an earlier one.
                _reports.Clear();
                _serviceState = ServiceState.ReadyForService;
                return true;
            }
        }

        public bool LeaveService()
        {
            lock (_sync)
            {
                if (ServiceUser == null)
                    return false;
                ServiceUser = null;
                _serviceState = ServiceState.Idle;
                return true;
            }
        }

        public ServiceState GetServiceState()
        {
            lock (_sync)
                return _serviceState;
        }

        public string[] GetListOfReports()
        {
            lock (_sync)
                return _reports.ToArray();
        }

        public string GetProperty(string path)
        {
            lock (_sync)
            {
                string value;
                return path != null && _properties.TryGetValue(path, out value) ? value : string.Empty;
            }
        }

        public byte[] GetFile(string path)
        {
            lock (_sync)
            {
                byte[] data;
                if (path != null && _files.TryGetValue(path.Replace('\\', '/'), out data))
                    return data;
            }
            throw new FileNotFoundException("No file " + path + " on the instrument.");
        }

        public void Close()
        {
            lock (_sync)
                CloseCount++;
        }

        private string ReportPath(string name)
        {
            return ReportFolder.TrimEnd('/') + "/" + name;
        }
    }
}
