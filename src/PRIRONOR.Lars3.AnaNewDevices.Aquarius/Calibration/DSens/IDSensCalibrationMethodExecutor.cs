/*
 * Method executor for DSens calibration whose extra ExecuteMethod overload also takes multimeter
 * and resistor box data along with the usual arguments.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DSens
{
    public interface IDSensCalibrationMethodExecutor : IMethodExecutorBase, INotifyPropertyChanged, IUniqueExtension
    {
        /// <summary>
        /// The inherited four-argument ExecuteMethod from IMethodExecutorBase stays callable next
        /// to this overload.
        /// </summary>
        Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData,
            MultiMeterData multiMeterData, ResistorBoxData resistorBoxData, CancellationToken cancellationToken);
    }
}
