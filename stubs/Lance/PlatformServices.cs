// Stand-in for the maker's platform service library (PRIRONOR.Lance.Platform.Services: the service mode of an
// instrument reached on a port), written from this program's calls; not the library.
// An instrument is reached on the serial port its USB interface provides; the instruments this stand-in can
// reach are the ones registered on a port in this process (a simulated instrument registers itself).
using System;
using System.Collections.Generic;
using System.IO;

namespace PRIRONOR.Lance.Platform.Services
{
    /// <summary>
    /// Where the instrument is with its service.
    /// </summary>
    public enum ServiceState
    {
        /// <summary>Not in service mode.</summary>
        Idle,
        /// <summary>In service mode; the technician has not started on the instrument yet.</summary>
        ReadyForService,
        ServiceInProgress,
        /// <summary>The service is done and its reports are written.</summary>
        ServiceCompleted
    }

    /// <summary>
    /// Identification of the instrument.
    /// </summary>
    public class InstrumentInfo
    {
        public string ModelName { get; set; }

        public string SerialNumber { get; set; }

        public string SoftwareVersion { get; set; }
    }

    /// <summary>
    /// The service platform of one instrument.
    /// </summary>
    public interface IPlatformService
    {
        InstrumentInfo GetInstrumentInfo();

        /// <summary>Puts the instrument into service mode for the named technician.</summary>
        bool EnterService(string userName);

        bool LeaveService();

        ServiceState GetServiceState();

        /// <summary>File names of the reports written by the service.</summary>
        string[] GetListOfReports();

        /// <summary>A property of the instrument; empty when it has none of that name.</summary>
        string GetProperty(string path);

        /// <summary>The content of a file on the instrument (full path on the instrument).</summary>
        byte[] GetFile(string path);

        /// <summary>Ends the link to the instrument.</summary>
        void Close();
    }

    /// <summary>
    /// Opens the service platform of the instrument on a port.
    /// </summary>
    public static class PlatformServices
    {
        private static readonly object SyncRoot = new object();
        private static readonly Dictionary<string, IPlatformService> Instruments = new Dictionary<string, IPlatformService>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Makes an instrument reachable on a port.</summary>
        public static void Register(string port, IPlatformService instrument)
        {
            if (port == null)
                throw new ArgumentNullException(nameof(port));
            if (instrument == null)
                throw new ArgumentNullException(nameof(instrument));
            lock (SyncRoot)
                Instruments[port] = instrument;
        }

        /// <summary>The instrument on the port is gone.</summary>
        public static void Unregister(string port)
        {
            lock (SyncRoot)
                Instruments.Remove(port);
        }

        /// <summary>The service platform of the instrument on the port; throws IOException when none answers.</summary>
        public static IPlatformService Open(string port)
        {
            lock (SyncRoot)
            {
                IPlatformService instrument;
                if (port != null && Instruments.TryGetValue(port, out instrument))
                    return instrument;
            }
            throw new IOException("No instrument answers on port " + port + ".");
        }
    }
}
