using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// Immutable description of a total weighing range: decimal places, lower and upper limits,
    /// division step and anchor point.
    /// </summary>
    public class TotalRangeDefinition : ITotalRangeDefinition
    {
        public int Dp { get; }

        public Weight LowerLimit { get; }

        public Weight UpperLimit { get; }

        public int Step { get; }

        public int Anchor { get; }

        /// <summary>
        /// Returns a new instance with the given properties
        /// </summary>
        /// <param name="dp">The total range decimal places</param>
        /// <param name="lowerLimit">The total range lower limit</param>
        /// <param name="upperLimit">The total range upper limit</param>
        /// <param name="step">The division steps</param>
        /// <param name="anchor">The anchor point</param>
        public TotalRangeDefinition(int dp, Weight lowerLimit, Weight upperLimit, int step, int anchor)
        {
            // Values are stored as given; no check that LowerLimit is below UpperLimit or that
            // Step is positive.
            Dp = dp;
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
            Step = step;
            Anchor = anchor;
        }
    }
}
