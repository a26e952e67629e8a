using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LeastSquare
{
    /// <summary>
    /// One row of least-squares results, as text and as decimals.
    /// </summary>
    public interface ILeastSquareValue
    {
        int Index { get; set; }

        List<string> StringValues { get; set; }

        List<decimal> DecimalValues { get; set; }
    }
}
