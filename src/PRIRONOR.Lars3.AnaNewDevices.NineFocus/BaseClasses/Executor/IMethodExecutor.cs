/*
 * Defines the contract for running a NineFocus test type on the device. Progress is reported
 * through MethodExecutorState changes via INotifyPropertyChanged. Result, ResultXml and
 * ErrorMessageFromDevice hold the outcome, and Cancel stops a running method.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor
{
    public interface IMethodExecutor : INotifyPropertyChanged, IUniqueExtension
    {
        NineFocusTest TestType { get; }
        string ResultFilename { get; }
        string ErrorMessageFromDevice { get; }
        MethodExecutorState MethodExecutorState { get; }
        ExecutorResult Result { get; }
        XDocument ResultXml { get; }
        /// <summary>
        /// configFileFullPathList may be null; the AMM Cond activity passes null with newResult set
        /// to true.
        /// </summary>
        Task ExecuteMethod(NineFocusTest testType, List<string>? configFileFullPathList, CancellationToken cancellationToken, bool newResult = false);
        Task StartSoftwareUpdate(CancellationToken cancellationToken, string fileName);
        void Cancel();
        void Cleanup();
    }

    /// <summary>
    /// enum to describe the different states of the method executor
    /// </summary>
    public enum MethodExecutorState
    {
        ReadyState,
        PreparingDeviceBeforeExecuting,
        RunningState,
        ErrorState,
        MissingFileError,
        ReadingResultError,
        FinishedState,
        InitializeState,
        ReadyToFinishState,
        OpenConfigFile,
        /// <summary>
        /// MethodCancelledState, MethodFinishedState and ExecuteMethodErrorState are the states the
        /// AMM Cond activity reacts to.
        /// </summary>
        MethodCancelledState,
        MethodFinishedState,
        SelectConfigFileState,
        ReadyToStartState,
        OpenAndSendConfigFileState,
        ReadingResultState,
        StartMethodErrorState,
        ExecuteMethodErrorState
    }
}
