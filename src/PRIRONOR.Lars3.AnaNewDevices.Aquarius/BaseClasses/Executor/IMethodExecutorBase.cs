using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor
{
    /// <summary>
    /// Shared contract for running a device test method, tracking its state and collecting results
    /// and device errors.
    /// </summary>
    public interface IMethodExecutorBase : INotifyPropertyChanged, IUniqueExtension
    {
        /// <summary>
        /// The AquariusTest to execute 
        /// </summary>
        AquariusTest TestType { get; }

        /// <summary>
        /// The name of the result file
        /// </summary>
        string ResultFilename { get; }

        /// <summary>
        /// The string representation of the error from the device
        /// </summary>
        string ErrorMessageFromDevice { get; }

        /// <summary>
        /// Returns the current method executor state.
        /// </summary>
        MethodExecutorState MethodExecutorState { get; }

        /// <summary>
        /// Returns the ExecutorResult object - The new err message and instrument errors.
        /// </summary>
        ExecutorResult Result { get; }

        /// <summary>
        /// Runs the test using the given configuration files in list order for the given module;
        /// cancellation ends the run through the token.
        /// </summary>
        Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, CancellationToken cancellationToken);

        /// <summary>
        /// Starts a software update with the given file; it is cancelled through the token like a
        /// method run.
        /// </summary>
        Task StartSoftwareUpdate(CancellationToken cancellationToken, string fileName);

        /// <summary>
        /// Cancels the method executor.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Cleans the result of the executed method.
        /// </summary>
        void Cleanup();
    }
}
