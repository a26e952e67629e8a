/*
 * Defines the checklist for the generator interface adjustment: a fixed, single-entry test list
 * with a localized title. The entry's options come from the base class's CreateOptions.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Adjustment.GeneratorInterface
{
    /// <summary>
    /// GeneratorInterfaceAdjustmentList
    /// </summary>
    public class GeneratorInterfaceAdjustmentList : ChecklistBaseTestList, IGeneratorInterfaceAdjustmentList
    {
        #region Public properties

        public string Title
        {
            get { return AquariusText.GeneratorInterfaceTitle; }
        }

        #endregion Public properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneratorInterfaceAdjustmentList"/> class.
        /// </summary>
        public GeneratorInterfaceAdjustmentList()
        {
            // Exactly one item: ID "1", label "A)", test type GeneratorInterfaceAdjustment.
            TestList = new ChecklistTestItem[]
                       {
                           new ChecklistTestItem("1", AquariusTest.GeneratorInterfaceAdjustment, "A)", CreateOptions())
                       };
        }

        #endregion Constructor
    }
}
