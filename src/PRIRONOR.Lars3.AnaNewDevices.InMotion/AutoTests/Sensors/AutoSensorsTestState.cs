namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Sensors
{
    /// <summary>
    /// Steps of the automatic sensors test (rack, beaker, smart sensor and safety cover detection).
    /// </summary>
    public enum AutoSensorsTestState
    {
        ReadyState,
        BeakerDetectionFailedState,
        BeakerDetectionTestARunningState,
        BeakerDetectionTestAStartedState,
        BeakerDetectionTestBRunningState,
        BeakerDetectionTestBStartedState,
        MountRackState,
        PxBeakerDetectionChangeVialState,
        PxBeakerDetectionRemoveVialState,
        RackDetectionFailedState,
        RackDetectionTestRunningState,
        ResetMechanicsState,
        SafetyCoverDetectionTestFailedState,
        SafetyCoverDetectionTestRunningState,
        SafetyCoverDetectionTestStartedState,
        SmartSensorDetectionFailedState,
        SmartSensorDetectionTestARunningState,
        SmartSensorDetectionTestAStartedState,
        SmartSensorDetectionTestBRunningState,
        SmartSensorDetectionTestBStartedState
    }
}
