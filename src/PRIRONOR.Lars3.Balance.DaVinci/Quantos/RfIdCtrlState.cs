namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// State of the tag reader of the dosing head driven by RfIdCtrl.
    /// </summary>
    public enum RfIdCtrlState
    {
        Idle,
        Running,
        Ready,
        Error,
        WrongParameter
    }

    /// <summary>
    /// The parameters of a dosing head's tag that RfIdCtrl reads with XM0057 (the number is sent):
    /// the head type (e.g. "QA075-P"), the number of doses the head allows and the number it has
    /// dosed.
    /// </summary>
    public enum RfIdParameters
    {
        HeadType = 1,
        DosingLimit = 2,
        NumberOfDosages = 3
    }
}
