namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test
{
    /// <summary>
    /// The picture of the weighing pan that shows where the weights go: for the absolute test the
    /// number of weights on the pan, for the differential test the test weight in the centre
    /// (green while it is to be placed) and the preload weights at the side.
    /// </summary>
    public enum PanImage
    {
        EmptyPan,
        OneWeight_Green_Abs,
        TwoWeights_Green_Abs,
        ThreeWeights_Green_Abs,
        FourWeights_Green_Abs,
        FiveWeights_Green_Abs,
        SixWeights_Green_Abs,
        SevenWeights_Green_Abs,
        CenterGreen_Side0,
        CenterGreen_Side1,
        CenterGreen_Side2,
        CenterGreen_Side3,
        CenterGreen_Side4,
        CenterGreen_Side5,
        CenterGreen_Side6,
        CenterGreen_Side7,
        CenterGreen_Side8,
        CenterNone_Side1,
        CenterNone_Side2,
        CenterNone_Side3,
        CenterNone_Side4,
        CenterNone_Side5,
        CenterNone_Side6,
        CenterNone_Side7,
        CenterNone_Side8
    }
}
