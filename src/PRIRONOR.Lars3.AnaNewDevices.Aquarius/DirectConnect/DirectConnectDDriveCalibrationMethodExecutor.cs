/*
 * Reuses the D-drive calibration flow unchanged and only replaces result formatting:
 * GetFormattedResult passes the stored micrometer data to the Miracal variant of the D-drive
 * formatter in AquariusTableHelper.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect
{
    public class DirectConnectDDriveCalibrationMethodExecutor : DDriveCalibrationMethodExecutor, IDirectConnectDDriveCalibrationMethodExecutor
    {
        public DirectConnectDDriveCalibrationMethodExecutor(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService) : base(core, deviceCommunication, recordService, armService)
        {
        }

        public override FormattedResult GetFormattedResult(AquariusTest testType, string fullPath, string titratorSerialNumber)
        {
            // MicrometerData is the inherited field set by the base class's five-argument
            // ExecuteMethod, so that overload must run first for it to hold values.
            return AquariusTableHelper.GetCalibrateDDriveFormattedResultMiracal(fullPath, titratorSerialNumber, MicrometerData);
        }
    }
}
