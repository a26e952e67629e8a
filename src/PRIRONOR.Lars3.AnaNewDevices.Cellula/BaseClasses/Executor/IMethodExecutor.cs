/*
 * Defines the device tests a caller can request, the contract an executor offers for running one
 * of them or a software update, and the states it reports along the way. Each test value has a
 * Display attribute whose name is a CellulaText resource key, used for its shown label. Callers
 * start work with ExecuteMethod or StartSoftwareUpdate, follow MethodExecutorState and Result
 * through property-change events, and read slide results from the two collections. Cancel and
 * Cleanup end a run.
 */
using Prism.Logging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Cellula.PerformanceTests.TestWithSlides;
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses.Executor
{
    /// <summary>
    /// Member order matters: MethodExecutor uses (int)TestType as an index into its three expected
    /// slide names. The first three members line up with those entries by position, so reordering
    /// them changes which slide a run expects.
    /// </summary>
    public enum CellulaTest
    {
        [Display(ResourceType = typeof(CellulaText), Name = "Concentration_1")]
        Concentration_1_Test,
        [Display(ResourceType = typeof(CellulaText), Name = "Concentration_2")]
        Concentration_2_Test,
        [Display(ResourceType = typeof(CellulaText), Name = "Concentration_3")]
        Concentration_3_Test,
        [Display(ResourceType = typeof(CellulaText), Name = "Concentration_4")]
        Concentration_4_Test,
        [Display(ResourceType = typeof(CellulaText), Name = "Concentration_5")]
        Concentration_5_Test,
        [Display(ResourceType = typeof(CellulaText), Name = "Concentration_6")]
        Concentration_6_Test,
        [Display(ResourceType = typeof(CellulaText), Name = "UsbCPort")]
        UsbCPortCheck,
        [Display(ResourceType = typeof(CellulaText), Name = "WifiModule")]
        WiFiModuleCheck,
        [Display(ResourceType = typeof(CellulaText), Name = "RfidReadWrite")]
        RfidReaderCheck,
        [Display(ResourceType = typeof(CellulaText), Name = "AdapterDetection")]
        AdapterDetectionCheck,
        [Display(ResourceType = typeof(CellulaText), Name = "SampleCarrierDetection")]
        SampleCarrierDetection,
        [Display(ResourceType = typeof(CellulaText), Name = "MicroscopeSensorCleanliness")]
        MicroscopeSensorCleanlinessCheck,
        [Display(ResourceType = typeof(CellulaText), Name = "BatteryStateReadout")]
        BatteryStateReadout,
        [Display(ResourceType = typeof(CellulaText), Name = "FanCheck")]
        FanCheck,
        [Display(ResourceType = typeof(CellulaText), Name = "MemoryAvailability")]
        MemoryAvailabilityCheck,
        [Display(ResourceType = typeof(CellulaText), Name = "MicroscopeSensorCheck")]
        MicroscopeSensorCheck,
        [Display(ResourceType = typeof(CellulaText), Name = "LightSourceCheck")]
        LightSourceCheck,
        [Display(ResourceType = typeof(CellulaText), Name = "StatusLightTest")]
        StatusLightTest,


    }
 
    public interface IMethodExecutor : INotifyPropertyChanged, IUniqueExtension
    {
        CellulaTest TestType { get; }
       
        string ResultFilename { get; }
        
        string ErrorMessageFromDevice { get; }

        MethodExecutorState MethodExecutorState { get; }

        ExecutorResult Result { get; }

        /// <summary>
        /// MethodExecutor fills both collections on a multi-file run: one results entry for each
        /// slide file, and slide data from the first file only.
        /// </summary>
        ObservableCollection<ISlideTestResults> SlideTestResultsCollection { get; set; }

        ObservableCollection<ISlideTestData> SlideTestDataCollection { get; set; }

        /// <summary>
        /// In MethodExecutor the returned task completes once the device method has started. The
        /// verdict arrives later through MethodExecutorState and Result.
        /// </summary>
        Task ExecuteMethod(CellulaTest testType, List<string> configFileFullPathList,
            CancellationToken cancellationToken);

        Task StartSoftwareUpdate(CancellationToken cancellationToken, string fileName);

        void Cancel();

        void Cleanup();

    }

    /// <summary>
    /// MethodExecutor's polling loop treats MethodCancelledState as a request: it cleans up the
    /// device method and returns to InitializeState.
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
        MethodCancelledState,
        MethodFinishedState,
        SelectConfigFileState,
        ReadyToStartState,
        OpenAndSendConfigFileState,
        ReadingResultState,
        StartMethodErrorState,
        ExecuteMethodErrorState,
        WrongTestSlideUsed,

    }
}
