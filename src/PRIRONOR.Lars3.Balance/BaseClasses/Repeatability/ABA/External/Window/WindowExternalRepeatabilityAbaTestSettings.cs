/*
 * Window-mode ABA settings that default auto-start to Inactive and limit the test weight to a
 * checked range.
 */
using System;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.External.Window
{
    public class WindowExternalRepeatabilityAbaTestSettings : RepeatabilityAbaTestSettings
    {
        protected override EAutoStart AutoStartSelectionDefaultValue { get { return EAutoStart.Inactive; } }

        public override Weight TestWeight
        {
            get { return base.TestWeight; }
            set
            {
                // Both bounds are inclusive. For example, a 1000 g reference weight gives a 150 g
                // minimum. An out-of-range value throws and keeps the previous weight.
                if (value < new Weight(this.Specification.ReferenceWeight.Gram * 0.15m)
                    || value > this.Specification.Capacity1)
                {
                    throw new ArgumentException(Text.ValueMustBeBetween15PercentAndMaxCapacity);
                }
                base.TestWeight = value;
            }
        }
    }
}
