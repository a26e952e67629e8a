namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LeastSquare
{
    /// <summary>
    /// The jobs of a least-square linearity measurement, in the order they run. The jobs from
    /// GetZero_5 to WeightCombination_4_7 follow each other, as the job list relies on.
    /// </summary>
    public enum LeastSquareLinMeasurementState
    {
        GetZero_1,
        InitWeight_1,
        RemoveWeight_1,
        GetZero_2,
        InitWeight_2,
        RemoveWeight_2,
        GetZero_3,
        InitWeight_3,
        RemoveWeight_3,
        GetZero_4,
        InitWeight_4,
        RemoveWeight_4,
        GetZero_5,
        WeightCombination_4_1,
        WeightCombination_4_2,
        WeightCombination_4_3,
        WeightCombination_4_4,
        WeightCombination_4_5,
        WeightCombination_4_6,
        WeightCombination_4_7,
        RemoveWeight_Last,
        GetZero_6,
        RemoveWeight_5,
        RemoveWeight_6,
        RemoveWeight_7
    }
}
