namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// Reads what a balance model designation tells about the model.
    /// </summary>
    public interface IBalanceModelDecomposer
    {
        /// <summary>
        /// True for models approved for legal-for-trade use.
        /// </summary>
        bool IsApprovedModel(string systemModel);
    }
}
