using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using StructureMap;
using PRIRONOR.Lars3.DSM;

namespace PRIRONOR.Lars3.Core
{
    /// <summary>
    /// The core as the program's start and the shell drive it: set up, bound to a DSM session,
    /// asked to confirm a device identification, shut down, and asked for instances by name.
    /// </summary>
    public interface ICoreManager : ICore
    {
        /// <summary>
        /// Reads the device infos, finds the connectors and moves the core to Initialized.
        /// </summary>
        void Initialize(Container container, IDsmService dsmService, DeploymentInfo deploymentInfo, IEnumerable<Type> auxiliaryTypes, IExecutor executor);

        /// <summary>
        /// Opens the DSM session, applies the user's skills and moves the core to Ready.
        /// </summary>
        Task BindToDsm();

        Task ConfirmDeviceIdentification(IDsmDevice device);

        /// <summary>
        /// The tools started (StartToolAsync) and not yet stopped; the shell shows their views.
        /// </summary>
        ObservableCollection<ITool> RunningTools { get; }

        Task Shutdown();

        /// <summary>
        /// Resolves the instance registered under the name, from the loaded device's container
        /// when there is one.
        /// </summary>
        T RetrieveInstance<T>(string name);

        /// <summary>
        /// As RetrieveInstance, passing the argument to the constructor parameter of that name.
        /// </summary>
        T RetrieveInstance<T>(string name, string argumentName, object argument);
    }
}
