namespace PRIRONOR.Lars3.Balance.Adjustment.LevelSensitivity
{
    /// <summary>
    /// The step the level sensitivity adjustment is at.
    /// </summary>
    public enum LevelSensitivityAdjustmentState
    {
        ApplyReferenceWeight,
        AwaitingStart,
        Awaiting_WeightCenter_Load,
        Awaiting_WeightCenter_LoadRead,
        Awaiting_WeightCenter_Unload,
        Awaiting_WeightCenter_UnloadRead,
        Awaiting_WeightCenter_Zeroing,
        Awaiting_WeightLeftFront_Load,
        Awaiting_WeightLeftFront_LoadRead,
        Awaiting_WeightLeftFront_Unload,
        Awaiting_WeightLeftFront_UnloadRead,
        Awaiting_WeightLeftFront_Zeroing,
        Awaiting_WeightLeftRear_Load,
        Awaiting_WeightLeftRear_LoadRead,
        Awaiting_WeightLeftRear_Unload,
        Awaiting_WeightLeftRear_UnloadRead,
        Awaiting_WeightLeftRear_Zeroing,
        Awaiting_WeightRightFront_Load,
        Awaiting_WeightRightFront_LoadRead,
        Awaiting_WeightRightFront_Unload,
        Awaiting_WeightRightFront_UnloadRead,
        Awaiting_WeightRightFront_Zeroing,
        Awaiting_WeightRightRear_Load,
        Awaiting_WeightRightRear_LoadRead,
        Awaiting_WeightRightRear_Unload,
        Awaiting_WeightRightRear_UnloadRead,
        Awaiting_WeightRightRear_Zeroing,
        BalanceLeveled,
        EmptyThePan,
        Finished,
        IdentifiedWeights,
        TurnIdentifiedScrews,
        TurnLeftScrewFullCounterClockwise,
        TurnLeftScrewOneHalfClockwise,
        TurnLeftScrewOneHalfClockwiseOrigPos,
        TurnRightScrewFullClockwise,
        TurnRightScrewOneHalfCounterClockwiseOrigPos,
        Undefined
    }
}
