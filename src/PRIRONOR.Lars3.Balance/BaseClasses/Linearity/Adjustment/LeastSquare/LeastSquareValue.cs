/*
 * Holds one least-square entry: an index plus string and decimal value lists that start empty
 * rather than null.
 */
using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LeastSquare
{
    internal class LeastSquareValue : ILeastSquareValue
    {
        public int Index { get; set; }
        public List<string> StringValues { get; set; } = new List<string>();
        public List<decimal> DecimalValues { get; set; } = new List<decimal>();
    }
}
