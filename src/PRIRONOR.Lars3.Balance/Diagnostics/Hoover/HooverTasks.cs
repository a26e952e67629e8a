namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// The step of a Hoover run that the schedule of weight movements is in.
    /// </summary>
    public enum HooverTasks
    {
        Initial,
        ZeroLoad,
        FullLoad,
        UserDefinedWidgetInstruction,
        UserDefinedWidgetWait,
        ZeroLoadFullLoadCyclesLastInstruction
    }
}
