/*
 * Runs a D-sens calibration on a direct-connect device and formats its result with multimeter and
 * resistor-box data. ExecuteMethod stores both in protected fields, then awaits the base class's
 * four-argument ExecuteMethod. GetFormattedResult hands the path, titrator serial number and both
 * stored values to AquariusTableHelper. The fields are shared with a derived executor that swaps
 * in another formatter.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DSens;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect
{
    public class DSensCalibrationMethodExecutor : DirectConnectMethodExecutorBase, IDSensCalibrationMethodExecutor
    {
        /// <summary>
        /// Both fields are protected so subclasses format from the same readings; each is null
        /// until the six-argument ExecuteMethod sets it, and the pair is replaced together on every
        /// call.
        /// </summary>
        protected MultiMeterData MultiMeterData;
        protected ResistorBoxData ResistorBoxData;
        public DSensCalibrationMethodExecutor(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService)
            : base(core, deviceCommunication, recordService, armService)
        {
        }

        public async Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, MultiMeterData multiMeterData, ResistorBoxData resistorBoxData, CancellationToken cancellationToken)
        {
            MultiMeterData = multiMeterData;
            ResistorBoxData = resistorBoxData;
            await ExecuteMethod(testType, configFileFullPathList, moduleData, cancellationToken);
        }

        public override FormattedResult GetFormattedResult(AquariusTest testType, string fullPath,
            string titratorSerialNumber)
        {
            return AquariusTableHelper.GetCalibrateDSensFormattedResult(fullPath, titratorSerialNumber, MultiMeterData, ResistorBoxData);
        }
    }
}
