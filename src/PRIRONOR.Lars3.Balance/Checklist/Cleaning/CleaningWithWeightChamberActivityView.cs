namespace PRIRONOR.Lars3.Balance.Checklist.Cleaning
{
    /// <summary>
    /// Class CleaningWithWeightChamberActivityView.
    /// </summary>
    public class CleaningWithWeightChamberActivityView : CleaningActivityView
    {
    }
}
