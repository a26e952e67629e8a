/*
 * Runs DSens calibration methods through the shared executor base while remembering which
 * multimeter and resistor box were used. The tool-aware ExecuteMethod stores both tools in
 * instance fields before delegating to the base ExecuteMethod. GetFormattedResult reads those
 * fields when building the DSens result table, so results are formatted with the tools of the most
 * recent call.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DSens
{
    public class DSensCalibrationMethodExecutor : MethodExecutorBase, IDSensCalibrationMethodExecutor
    {
        /// <summary>
        /// Null until the tool-aware ExecuteMethod runs. Each call replaces them, so one instance
        /// reflects only the latest pair.
        /// </summary>
        protected MultiMeterData _multiMeterData;
        protected ResistorBoxData _resistorBoxData;

        public DSensCalibrationMethodExecutor(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService) 
            : base(core, deviceCommunication, recordService, armService)
        {
        }

        public async Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, 
            MultiMeterData multiMeterData, ResistorBoxData resistorBoxData, CancellationToken cancellationToken)
        {
            _multiMeterData = multiMeterData;
            _resistorBoxData = resistorBoxData;

            await ExecuteMethod(testType, configFileFullPathList, moduleData, cancellationToken);
        }
        /// <summary>
        /// The test type argument is not used; every result is formatted as a DSens calibration
        /// with the stored tools.
        /// </summary>
        public override FormattedResult GetFormattedResult(AquariusTest testType, string fullPath, string titratorSerialNumber)
        {
            return AquariusTableHelper.GetCalibrateDSensFormattedResult(fullPath, titratorSerialNumber, 
                _multiMeterData, _resistorBoxData);
        }
    }
}
