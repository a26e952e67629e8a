namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseTestActivity
{
    /// <summary>
    /// Steps of the basic tests (power supply, USB, LED and buzzer, barcode). The activity returns to
    /// IdleState after each test (ReadyState is its other name).
    /// </summary>
    public enum BaseTestState
    {
        IdleState,
        ReadyState = IdleState,
        BarcodeTestFailedState,
        BarcodeTestStartedState,
        BarcodeTestState,
        LedBuzzerTestRunningState,
        LedBuzzerTestSelectResultState,
        LedBuzzerTestStartedState,
        PowerSupplyTestState,
        RestMechanicsState,
        UsbTestFailedState,
        UsbTestStartedState,
        UsbTestState
    }
}
