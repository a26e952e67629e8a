using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DSens;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Calibration.GeneratorInterface;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.DirectConnect
{
    public class DirectConnectService : DirectConnectBaseService
    {        
        readonly ICoulometricCalibrationMethodExecutor _methodExecutorCoulometric;
        readonly IDirectConnectDSensCalibrationMethodExecutor _methodExecutorDSens;

        MultiMeterData _multiMeterData;
        
        public DirectConnectService(ICore core, IDeviceCommunication deviceCommunication, IAquariusBaseModuleManager moduleManager, ICalibrationToolsDataList calibrationToolsDataList, System.Threading.CancellationToken cancellationToken, 
                                        ICoulometricCalibrationMethodExecutor methodExecutorCoulometric, IDirectConnectDSensCalibrationMethodExecutor methodExecutorDSens) :
            base(core, deviceCommunication, moduleManager, calibrationToolsDataList, cancellationToken)
        {
            _methodExecutorCoulometric = methodExecutorCoulometric ?? throw new ArgumentNullException(nameof(methodExecutorCoulometric));
            _methodExecutorDSens = methodExecutorDSens ?? throw new ArgumentNullException(nameof(methodExecutorDSens));
        }

        protected override bool GetTestandModuleType(string testName, out AquariusTest aquariusTest, out ModuleType moduleType)
        {
            if (testName == AquariusConstants.MethodName[AquariusTest.CalibrateDSens])
            {
                aquariusTest = AquariusTest.CalibrateDSens;
                moduleType = ModuleType.DSens;
            }
            else
            {
                aquariusTest = BaseClasses.Data.AquariusTest.CalibrateGeneratorInterface;
                moduleType = ModuleType.GeneratorInterface;
            }
            
            return true;
        }
        
        protected override async Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, System.Threading.CancellationToken cancellationToken)
        {
            switch(testType)
            {                
                case AquariusTest.CalibrateDSens:
                    await ExecuteMethodDSens(testType, configFileFullPathList, moduleData, _cancellationToken);
                    break;
                case AquariusTest.CalibrateGeneratorInterface:
                    await ExecuteMethodCoulometric(testType, configFileFullPathList, moduleData, _cancellationToken);
                    break;
            }
        }

        private async Task ExecuteMethodCoulometric(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, System.Threading.CancellationToken cancellationToken)
        {
            _methodExecutorCoulometric.PropertyChanged += DirectConnectMethodExecutor_PropertyChanged;
            _directConnectMethodExecutor = _methodExecutorCoulometric;            

            _multiMeterData = MultiMeter;
            await _methodExecutorCoulometric.ExecuteMethod(testType, configFileFullPathList, moduleData, _multiMeterData, cancellationToken);
        }

        private async Task ExecuteMethodDSens(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, System.Threading.CancellationToken cancellationToken)
        {
            _methodExecutorDSens.PropertyChanged += DirectConnectMethodExecutor_PropertyChanged;
            _directConnectMethodExecutor = _methodExecutorDSens;            

            _multiMeterData = MultiMeter;
            ResistorBoxData resistorBoxData = ResistorBox;
            await _methodExecutorDSens.ExecuteMethod(testType, configFileFullPathList, moduleData, _multiMeterData, resistorBoxData, cancellationToken);
        }
    }
}
