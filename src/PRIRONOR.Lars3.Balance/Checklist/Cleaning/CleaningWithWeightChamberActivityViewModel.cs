namespace PRIRONOR.Lars3.Balance.Checklist.Cleaning
{
    /// <summary>
    /// Class CleaningWithWeightChamberActivityViewModel.
    /// </summary>
    public class CleaningWithWeightChamberActivityViewModel : CleaningActivityViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CleaningWithWeightChamberActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The checklist activity.</param>
        /// <param name="mediaManager">The media manager.</param>
        public CleaningWithWeightChamberActivityViewModel(CleaningWithWeightChamberActivity activity,
            IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
