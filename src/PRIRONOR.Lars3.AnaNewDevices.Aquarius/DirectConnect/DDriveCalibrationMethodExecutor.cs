/*
 * Runs a D-drive calibration on a direct-connect device and formats its result with micrometer
 * data. ExecuteMethod keeps the micrometer data in a protected field, then awaits the base class's
 * four-argument ExecuteMethod. GetFormattedResult passes that field, with the file path and
 * titrator serial number, to AquariusTableHelper. A derived class reuses the same field with a
 * different formatter.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DDrive;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect
{
    public class DDriveCalibrationMethodExecutor : DirectConnectMethodExecutorBase, IDDriveCalibrationMethodExecutor
    {
        /// <summary>
        /// Protected so subclasses can format results from the same data; null until the
        /// five-argument ExecuteMethod has run, and replaced on each call.
        /// </summary>
        protected MicrometerData MicrometerData;

        public DDriveCalibrationMethodExecutor(ICore core, IDeviceCommunication deviceCommunication,
            IRecordService recordService, IArmService armService) : base(core, deviceCommunication, recordService, armService)
        {
        }

        public async Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList,
            IModuleData moduleData, MicrometerData micrometerData, CancellationToken cancellationToken)
        {
            MicrometerData = micrometerData;
            await ExecuteMethod(testType, configFileFullPathList, moduleData, cancellationToken);
        }

        public override FormattedResult GetFormattedResult(AquariusTest testType, string fullPath,
            string titratorSerialNumber)
        {
            return AquariusTableHelper.GetCalibrateDDriveFormattedResult(fullPath, titratorSerialNumber, MicrometerData);
        }
    }
}
