namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.BarcodeRfId
{
    /// <summary>
    /// Steps of the barcode and smart sample (RFID) reader test. The outer barcode test waits in
    /// BarcodeOuterTestStartedState (NotStartedState is its other name).
    /// </summary>
    public enum BarcodeRfIdTestState
    {
        ReadyState,
        BarcodeInnerTestFailedState,
        BarcodeInnerTestRunningState,
        BarcodeInnerTestStartedState,
        BarcodeOuterTestFailedState,
        BarcodeOuterTestRunningState,
        BarcodeOuterTestStartedState,
        NotStartedState = BarcodeOuterTestStartedState,
        ResetMechanicsState,
        SmartSampleInnerTestFailedState,
        SmartSampleInnerTestRunningState,
        SmartSampleInnerTestStartedState,
        SmartSampleOuterTestFailedState,
        SmartSampleOuterTestRunningState,
        SmartSampleOuterTestStartedState
    }
}
