/*
 * Extends the checklist test contract for calibrations with a result file: its settable full path
 * and a command to open it.
 */
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    public interface ICalibrationChecklistTest : IChecklistTest, INotifyPropertyChanged
    {
        DelegateCommand OpenResultFileCommand { get; }
        string ResultFileFullPath { get; set; }
    }
}
