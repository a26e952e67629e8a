namespace PRIRONOR.Lars3.Balance.Weighing
{
    /// <summary>
    /// The range the load on the pan is in.
    /// </summary>
    public enum LoadRange
    {
        AboveTare,
        InProgress,
        InRange,
        Invalid,
        IsNotAvailable,
        Low,
        Normal,
        OnPan,
        Out,
        Out_of_range,
        OutsideOfWeighingRange,
        OverRange,
        Overload,
        PreLoad,
        Range1,
        Range3,
        Under,
        Underload,
        Weighing,
        WeighingRange
    }
}
