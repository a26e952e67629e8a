/*
 * Defines the calibration checklist: a single-entry test list whose Title is always an empty
 * string.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Calibration.GeneratorInterface
{
    public class GeneratorInterfaceCalibrationList : ChecklistBaseCalibrationList, IGeneratorInterfaceCalibrationList
    {
        #region Public properties

        public string Title { get { return string.Empty; } }

        #endregion Public properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneratorInterfaceCalibrationList"/> class.
        /// </summary>
        public GeneratorInterfaceCalibrationList()
        {
            // One item: ID "1", label "A)", test type CalibrateGeneratorInterface, options from
            // the base CreateOptions, and two flags passed as false then true.
            TestList = new ChecklistTestItem[]
            {
                new ChecklistTestItem("1", AquariusTest.CalibrateGeneratorInterface, "A)", CreateOptions(), false, true),
            };
        }

        #endregion Constructor
    }
}
