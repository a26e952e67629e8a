/*
 * Method executor for burette calibration that adds an ExecuteMethod overload taking balance and
 * burette data along with the usual test type, config paths, module data and token.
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

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.Burette
{
    public interface IBuretteCalibrationMethodExecutor : IMethodExecutorBase, INotifyPropertyChanged, IUniqueExtension
    {
        /// <summary>
        /// This overloads rather than replaces the base ExecuteMethod, so the inherited
        /// four-argument version stays callable through this interface.
        /// </summary>
        Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, 
            BalanceData balanceData, BuretteData buretteData, CancellationToken cancellationToken);
    }
}
