/*
 * Runs a coulometric generator-interface calibration on a direct-connect device and formats its
 * result with multimeter readings. The extended ExecuteMethod overload keeps the multimeter data
 * in a field, then awaits the base class's four-argument ExecuteMethod. GetFormattedResult later
 * passes that same field, along with the result file path and titrator serial number, to
 * AquariusTableHelper.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Calibration.GeneratorInterface;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.DirectConnect
{
    public class CoulometricCalibrationMethodExecutor : DirectConnectMethodExecutorBase, ICoulometricCalibrationMethodExecutor
    {
        /// <summary>
        /// Holds the multimeter data from the most recent five-argument ExecuteMethod call; it
        /// stays null until that overload has run, and each call replaces it.
        /// </summary>
        private MultiMeterData _multiMeterData;

        public CoulometricCalibrationMethodExecutor(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService) : base(core, deviceCommunication, recordService, armService)
        {
        }

        public async Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, MultiMeterData multimeterData, CancellationToken cancellationToken)
        {
            // Stored before awaiting so the value is already in place while the base method runs
            // and for any later GetFormattedResult call.
            _multiMeterData = multimeterData;
            await ExecuteMethod(testType, configFileFullPathList, moduleData, cancellationToken);
        }

        public override FormattedResult GetFormattedResult(AquariusTest testType, string fullPath,
            string titratorSerialNumber)
        {
            return AquariusTableHelper.GetCalibrateGeneratorInterfaceFormattedResult(fullPath, titratorSerialNumber, _multiMeterData);
        }
    }
}
