/*
 * Checklist test for one module in a calibration. It adds a command that opens the calibration
 * export location once a result file path has been recorded.
 */
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.Balance.Properties;
using Prism.Commands;
using System.Diagnostics;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    public class CalibrationChecklistTest : ChecklistTestBase , ICalibrationChecklistTest
    {
        public DelegateCommand OpenResultFileCommand { get; }
        private string _resultFileFullPath = string.Empty;
        public string ResultFileFullPath
        {
            get { return _resultFileFullPath; }
            // Raises CanExecuteChanged only on a real change, so the command's enabled state
            // follows the path.
            set
            {
                if (value != _resultFileFullPath)
                {
                    _resultFileFullPath = value;
                    OpenResultFileCommand.RaiseCanExecuteChanged();
                }
            }
        }
        public bool CanOpenResultFile()
        {
            // Enabled whenever the path is anything other than the empty string; after a reset
            // sets it to string.Empty, the command turns off.
            return ResultFileFullPath != string.Empty;
        }

        public CalibrationChecklistTest(ITestList testList, 
            IChecklistItems manualChecklist, IAquariusBaseModuleManager moduleManager, IModuleData moduleData, int moduleNumber = 1, bool isExpanded = false) 
            : base(testList, manualChecklist, moduleManager, moduleData, moduleNumber, isExpanded)
        {
            OpenResultFileCommand = new DelegateCommand(OpenResultFile, CanOpenResultFile);
        }
        public virtual void OpenResultFile()
        {
            try
            {
                // Opens the fixed export storage path; ResultFileFullPath only decides whether the
                // command is enabled. Any exception from Process.Start is swallowed.
                Process.Start(AquariusConstants.CalibrationExportStoragePath);
            }
            catch
            {
            }
        }
    }
}
