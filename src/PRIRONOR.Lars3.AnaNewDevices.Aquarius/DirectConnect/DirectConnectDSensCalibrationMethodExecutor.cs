/*
 * Reuses the D-sens calibration flow unchanged and only replaces result formatting, using the
 * direct-connect D-sens formatter in AquariusTableHelper instead of the base one.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect
{
    public class DirectConnectDSensCalibrationMethodExecutor : DSensCalibrationMethodExecutor, IDirectConnectDSensCalibrationMethodExecutor
    {
        public DirectConnectDSensCalibrationMethodExecutor(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService) : base(core, deviceCommunication, recordService, armService)
        {
        }

        public override FormattedResult GetFormattedResult(AquariusTest testType, string fullPath, string titratorSerialNumber)
        {
            // MultiMeterData and ResistorBoxData are the inherited fields set by the base class's
            // six-argument ExecuteMethod; before that call runs, both are null.
            return AquariusTableHelper.GetDirectConnectCalibrateDSensFormattedResult(fullPath, titratorSerialNumber, MultiMeterData, ResistorBoxData);
        }
    }
}
