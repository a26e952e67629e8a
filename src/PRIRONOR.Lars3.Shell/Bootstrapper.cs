using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using StructureMap;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.Core.DependencyInjection;
using PRIRONOR.Lars3.Core.Record;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.History;
using PRIRONOR.Lars3.Record;
using Stubs.Dsm;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// Builds the program's classes the way the start (App) and the tests use them: the core
    /// container, the event notifier, the executor and the core, which it initializes with the
    /// device infos under the installation folder. It uses no WPF types.
    /// </summary>
    public class Bootstrapper
    {
        public Bootstrapper(string installationBasePath, DsmDatabase dsm)
        {
            // DeploymentInfo joins its paths to the base path, so the base path ends with a separator.
            if (!installationBasePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                installationBasePath += Path.DirectorySeparatorChar;

            DeploymentInfo = new DeploymentInfo(installationBasePath);
            DsmService = new DsmServiceStandIn(dsm);
            ArmService = new ArmServiceStandIn(dsm);
        }

        public DeploymentInfo DeploymentInfo { get; }

        public IDsmService DsmService { get; }

        public IArmService ArmService { get; }

        public Container Container { get; private set; }

        public EventNotifier EventNotifier { get; private set; }

        public Executor Executor { get; private set; }

        public Core.Core Core { get; private set; }

        /// <summary>
        /// The DSM the program works with: the in-memory stand-in of stubs/Dsm with a signed-in technician.
        /// </summary>
        public static DsmDatabase CreateDsm()
        {
            return new DsmDatabase { User = new DsmUserRecord(Environment.UserName, Environment.UserName, "") };
        }

        /// <summary>
        /// Builds the container, the executor and the core and initializes the core (CoreState
        /// Initialized). The auxiliary types join every device container (see DeviceTypeRegistry).
        /// </summary>
        public void Initialize(IEnumerable<Type> auxiliaryTypes = null)
        {
            Core = new Core.Core();
            EventNotifier = new EventNotifier();
            Executor = new Executor(Core, EventNotifier);

            var viewModelTypes = ProgramTypes.Classes.Where(t => typeof(IViewModel).IsAssignableFrom(t));

            Container = new Container(x =>
            {
                x.For<ICore>().Use(Core);
                x.For<ICoreManager>().Use(Core);
                x.For<IActivityFactory>().Use(Core);
                x.For<IExecutor>().Use(Executor);
                x.For<IEventNotifier>().Use(EventNotifier);
                x.For<IDsmService>().Use(DsmService);
                x.For<IArmService>().Use(ArmService);
                x.For<DSM.PsdFile.V1.IPsdFileService>().Use(new PsdFileServiceStandIn((ArmServiceStandIn)ArmService));
                x.For<IFileStore>().Use<FileStore>();
                x.For<IRecordService>().Use<RecordService>().Singleton();
                x.For<IDriverManager>().Use<DriverManager>();
                x.For<IDeviceHistoryProvider>().Use<DeviceHistoryProvider>();
                x.For<DeploymentInfo>().Use(DeploymentInfo);
                x.For<IMediaManager>().Use<MediaManager>();
                x.For<ISerialInterfaceTapService>().Use<SerialTapService>().Singleton();

                // The shell starts the ConnectActivity by name before any device is loaded.
                x.For<IActivity>().Add<ConnectActivity>().Named(typeof(ConnectActivity).FullName);

                // The ViewModelLocator asks for view models by their full type name; a device
                // container builds them with its own registrations.
                foreach (var type in viewModelTypes)
                {
                    x.For(typeof(IViewModel)).Add(type).Named(type.FullName);
                }
            });

            Core.Initialize(Container, DsmService, DeploymentInfo, auxiliaryTypes ?? new Type[0], Executor);

            // The shell offers the "Default" device info's items while no device is loaded; they are
            // then retrieved from the core container.
            Container.Configure(x => x.AddRegistry(new DeviceTypeRegistry(DeploymentInfo, Core.DefaultDeviceInfo, auxiliaryTypes ?? new Type[0])));
        }

        /// <summary>
        /// Initializes the core and binds it to the DSM session (CoreState Ready), as the shell
        /// does once it is shown.
        /// </summary>
        public async Task StartAsync(IEnumerable<Type> auxiliaryTypes = null)
        {
            Initialize(auxiliaryTypes);
            await Core.BindToDsm();
        }
    }
}
