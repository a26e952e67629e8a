namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// The dial weight equipment a Hoover run with dial weights uses.
    /// </summary>
    public enum DialWeights
    {
        DialWeights,
        DialWeightsAndWeightHolder,
        NumBoard1_18_Weights_10_Weights,
        NumBoard1_18_10_Weights,
        NumBoard2_18_01_Weights,
        NumBoard2_10_18_Weights,
        NumBoard2_01_18_Weights
    }
}
