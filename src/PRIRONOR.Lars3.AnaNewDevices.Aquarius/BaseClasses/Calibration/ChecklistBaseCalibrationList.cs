/*
 * Base for calibration test lists: subclasses fill TestList, and CreateOptions provides the
 * standard three answer choices for checklist items.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    public abstract class ChecklistBaseCalibrationList
    {
        public IEnumerable<IChecklistTestItem> TestList { get; protected set; }

        /// <summary>
        /// Builds a new array on each call, so callers never share option objects; each option maps
        /// its label to an executor result.
        /// </summary>
        public IChecklistItemOption[] CreateOptions()
        {
            IChecklistItemOption[] options = new IChecklistItemOption[]
            {
                new AquariusChecklistItemOption
                {
                    // Performed maps to Passed, Canceled to Canceled and n/a to NotAvailable. n/a
                    // starts checked, which makes it the preselected answer.
                    Name = AquariusText.Performed,
                    NameKey = "Performed",
                    RelatedResult = ExecutorResult.Passed
                },

                new AquariusChecklistItemOption
                {
                    Name = PRIRONOR.Lars3.Balance.Properties.Text.Canceled,
                    NameKey = "Canceled",
                    RelatedResult = ExecutorResult.Canceled
                },

                new AquariusChecklistItemOption
                {
                    Name = PRIRONOR.Lars3.Balance.Properties.Text.NA,
                    NameKey = "n/a",
                    RelatedResult = ExecutorResult.NotAvailable,
                    IsChecked = true
                },
            };
            return options;
        }
    }
}
