namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseTestActivity
{
    /// <summary>
    /// Steps of the basic tests (power supply, USB, LED and buzzer, barcode).
    /// </summary>
    public enum BaseTestState
    {
        IdleState,
        BarcodeTestFailedState,
        BarcodeTestStartedState,
        BarcodeTestState,
        LedBuzzerTestRunningState,
        LedBuzzerTestSelectResultState,
        LedBuzzerTestStartedState,
        PowerSupplyTestState,
        ReadyState,
        RestMechanicsState,
        UsbTestFailedState,
        UsbTestStartedState,
        UsbTestState
    }
}
