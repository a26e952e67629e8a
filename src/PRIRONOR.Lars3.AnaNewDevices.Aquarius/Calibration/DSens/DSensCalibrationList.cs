/*
 * Defines the DSens calibration checklist as a single test item, CalibrateDSens, labelled "A)"
 * with options from CreateOptions.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DSens
{
    public class DSensCalibrationList : ChecklistBaseCalibrationList, IDSensCalibrationList
    {
        /// <summary>
        /// Always empty, so the list carries no title of its own.
        /// </summary>
        public string Title => string.Empty;

        public DSensCalibrationList()
        {
            TestList = new[]
            {
                new ChecklistTestItem("1", AquariusTest.CalibrateDSens, "A)", CreateOptions(), false),
            };
        }
    }
}
