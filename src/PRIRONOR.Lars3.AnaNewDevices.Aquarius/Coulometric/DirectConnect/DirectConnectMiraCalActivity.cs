using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DSens;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Calibration.GeneratorInterface;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DirectConnect.v2;
using PRIRONOR.Lars3.DSM.Arm.V1;
using System;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.DirectConnect
{
    public class DirectConnectMiraCalActivity : DirectConnectBaseActivity
    {
        readonly ICoulometricCalibrationMethodExecutor _methodExecutorCoulometric;
        readonly IDirectConnectDSensCalibrationMethodExecutor _methodExecutorDSens;        

        public DirectConnectMiraCalActivity(IDirectConnectServerV2 server, IArmService armService, ICore core, IDeviceCommunication deviceCommunication, 
                                    IConnectedModuleManager moduleManager, ICoulometricCalibrationMethodExecutor methodExecutorCoulometric, IDirectConnectDSensCalibrationMethodExecutor methodExecutorDSens,
                                    ICalibrationToolsDataList calibrationToolsDataList, IEventNotifier eventNotifier, PRIRONOR.Lars3.Record.IRecordService recordService) :
            base(server, armService, core, deviceCommunication, moduleManager, calibrationToolsDataList, eventNotifier, recordService)
        {
            _methodExecutorCoulometric = methodExecutorCoulometric ?? throw new ArgumentNullException(nameof(methodExecutorCoulometric));
            _methodExecutorDSens = methodExecutorDSens ?? throw new ArgumentNullException(nameof(methodExecutorDSens));
        }

        protected override void InitializeService(System.Threading.CancellationToken cancellationToken)
        {
            base.InitializeService(cancellationToken);

            _service = new DirectConnectService(_core, DeviceCommunication, ModuleManager, CalibrationToolsDataList, cancellationToken,
                                                        _methodExecutorCoulometric, _methodExecutorDSens);
            _service.PropertyChanged += base._service_PropertyChanged;
        }
    }
}
