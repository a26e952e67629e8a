namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.BarcodeRfId
{
    /// <summary>
    /// Steps of the barcode and smart sample (RFID) reader test.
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
        NotStartedState,
        ResetMechanicsState,
        SmartSampleInnerTestFailedState,
        SmartSampleInnerTestRunningState,
        SmartSampleInnerTestStartedState,
        SmartSampleOuterTestFailedState,
        SmartSampleOuterTestRunningState,
        SmartSampleOuterTestStartedState
    }
}
