using System;
using System.Threading;
using System.Threading.Tasks;
using StructureMap;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.DSM;

namespace PRIRONOR.Lars3.Core
{
    /// <summary>
    /// The device the core has loaded: its container, device object, device info, the connector
    /// that found it and its DSM record.
    /// </summary>
    public class Context : IContext
    {
        /// <summary>
        /// The device container, a child of the core container.
        /// </summary>
        public IContainer Container { get; set; }

        public IConnector Connector { get; set; }

        public IDsmDevice DsmDevice { get; set; }

        public IDevice Device { get; set; }

        public IDeviceInfo DeviceInfo { get; set; }

        /// <summary>
        /// The activity started when the device is loaded, or null.
        /// </summary>
        public IItem DefaultActivityInfo { get; set; }

        public IDeviceInfoExclusionList DeviceInfoExclusionList { get; } = new DeviceInfoExclusionList();

        public IAdditionalInfoDictionaries AdditionalInfoDictionaries { get; } = new AdditionalInfoDictionaries();

        public Func<CancellationToken, Task> ClosingHandler { get; set; }
    }
}
