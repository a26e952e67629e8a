using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Calibration.GeneratorInterface
{
    /// <summary>
    /// Runs the generator interface calibration method; the multimeter given to ExecuteMethod is
    /// kept for the result tables that GetFormattedResult builds from the result record.
    /// </summary>
    public class GeneratorInterfaceCalibrationMethodExecutor : MethodExecutorBase, IGeneratorInterfaceCalibrationMethodExecutor
    {
        protected MultiMeterData _multiMeterData;

        public GeneratorInterfaceCalibrationMethodExecutor(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService)
            : base(core, deviceCommunication, recordService, armService)
        {
        }

        /// <summary>
        /// Stores the multimeter before the base run starts, because formatting the result during
        /// that run reads it.
        /// </summary>
        public async Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData,
            MultiMeterData multiMeterData, CancellationToken cancellationToken)
        {
            _multiMeterData = multiMeterData;

            await ExecuteMethod(testType, configFileFullPathList, moduleData, cancellationToken);
        }

        /// <summary>
        /// Uses the multimeter of the last ExecuteMethod call (null before the first run).
        /// </summary>
        public override FormattedResult GetFormattedResult(AquariusTest testType, string fullPath, string titratorSerialNumber)
        {
            return AquariusTableHelper.GetCalibrateGeneratorInterfaceFormattedResult(fullPath, titratorSerialNumber, _multiMeterData);
        }
    }
}
