/*
 * Runs one device operation, chosen when the executor is built, by translating an InMotionMethods
 * value into a single awaited call on the IInMotionCommunication interface and handing back
 * whatever that call produces as an object. A caller builds the executor with the interface, the
 * operation and a CancellationTokenSource, optionally sets the public UintValue, FloatValue or
 * IntValue fields that some operations read, and then awaits Execute. Execute reads the token from
 * the shared source at the moment of each call and passes it along. Any exception from the device
 * call reaches the caller as a CommandFailedException, and an operation with no matching case
 * yields null.
 */
using inMotionService;
using System;
using System.Threading;
using System.Threading.Tasks;
// ReSharper disable UnusedMember.Global
// ReSharper disable UnusedMethodReturnValue.Global

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor
{
    /// <summary>
    /// Binds one operation to one communication interface, so an instance always performs the same
    /// operation no matter how often Execute is called. Only the numeric inputs in the public
    /// fields and the speed argument can change between calls.
    /// </summary>
    public class SynchronousExecutor
    {
        /// <summary>
        /// Target of every device call Execute makes. It is stored as given, with no null check, so
        /// a null interface only shows up when Execute runs a matching case, and then as a
        /// CommandFailedException.
        /// </summary>
        private readonly IInMotionCommunication _InMotionCommunication;
        /// <summary>
        /// Selects the single switch case Execute runs. It is readonly, so to run a different
        /// operation the caller has to create a new executor.
        /// </summary>
        private readonly BaseClasses.Executor.InMotionMethods _ActMethod;
        /// <summary>
        /// Optional unsigned input for the operations that need one: StartZAdjustment,
        /// ZAdjustmentMoveToBeaker and the three PX pump starts. It is passed on unchanged, so it
        /// stays null if the caller never sets it. It is never cleared after a call, so a value set
        /// once is reused by later Execute calls on the same instance.
        /// </summary>
        public uint? UintValue;
        /// <summary>
        /// Optional floating-point input for RunOvenTemperatureTest, RunGasFlowTest and
        /// PerformGasFlowAdjustment. Like UintValue, it is passed on as is, including null, and it
        /// keeps its value between calls.
        /// </summary>
        public float? FloatValue;
        /// <summary>
        /// Integer input used only by PerformGasFlowAdjustment, together with FloatValue. Because
        /// it is not nullable it starts at 0, so an unset value goes to the device call as 0 and
        /// not as "missing".
        /// </summary>
        public int IntValue;

        /// <summary>
        /// Comes from the caller and is shared with it. Execute only reads Token from it and never
        /// cancels or disposes it, so cancelling the running device call, and releasing the source,
        /// is left to whoever created it.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Stores the three collaborators as given, without checks. Nothing is sent to the device
        /// until Execute is awaited.
        /// </summary>
        public SynchronousExecutor(IInMotionCommunication inMotionCommunication, BaseClasses.Executor.InMotionMethods actMethod, CancellationTokenSource cancellationTokenSource)
        {
            _InMotionCommunication = inMotionCommunication;
            _ActMethod = actMethod;
            _cancellationTokenSource = cancellationTokenSource;
        }



        /// <summary>
        /// Runs the operation chosen at construction and returns the boxed result of the matching
        /// interface call. The speed argument is read only by the pump-with-direction and
        /// stirrer-start cases, and every other case ignores it. It defaults to 0 and is passed on
        /// unchanged, so an explicit null reaches the device call as null. For example, an executor
        /// built with RunStirrer2 and awaited as Execute(300) calls StartStirrerAsync(token,
        /// EInMotionStirrer2, 300).
        /// </summary>
        public async Task<object> Execute(uint? speed = 0)
        {
            // Wraps the whole dispatch, so a failure inside any awaited device call, including an
            // OperationCanceledException raised through the token, is caught below.
            try
            {
                // Every case returns directly, either the awaited result or a fixed value, so
                // exactly one device operation runs per call. The two cases that make two calls
                // are SaveGasFlowAdjustment, which also stops the gas flow, and the paired stop
                // cases near the end, which share one call.
                switch (_ActMethod)
                {
                    case BaseClasses.Executor.InMotionMethods.PowerTest:
                        return await _InMotionCommunication.CheckPowerSupplyAsync(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.LedAndBuzzerTest:
                        return await _InMotionCommunication.RunStatusTestAsync(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.UsbTest:
                        return await _InMotionCommunication.RunUsbTestAsync(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.ResetMechanics:
                        return await _InMotionCommunication.ResetMechanicsAsync(_cancellationTokenSource.Token);
                    // The two manual rack cases differ only in the boolean: CCW passes true and CW
                    // passes false. RotateRackCw and RotateRackCcw further down use the same
                    // true/false pattern.
                    case BaseClasses.Executor.InMotionMethods.ManOpRackCCW:
                        return await _InMotionCommunication.ManOpRackAsync(_cancellationTokenSource.Token, true);
                    case BaseClasses.Executor.InMotionMethods.ManOpRackCW:
                        return await _InMotionCommunication.ManOpRackAsync(_cancellationTokenSource.Token, false);
                    case BaseClasses.Executor.InMotionMethods.StopRackDrive:
                        return await _InMotionCommunication.StopRackDriveAsync(_cancellationTokenSource.Token);
                    // From here on, each A/B pair of cases calls the same interface method and
                    // differs only in the EInMotionTower value: eInMotionTower_TowerA for A and
                    // eInMotionTower_TowerB for B.
                    case BaseClasses.Executor.InMotionMethods.RunTowerTestA:
                        return await _InMotionCommunication.RunTowerTestAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA);
                    case BaseClasses.Executor.InMotionMethods.RunTowerTestB:
                        return await _InMotionCommunication.RunTowerTestAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB);
                    case BaseClasses.Executor.InMotionMethods.RunArmTestA:
                        return await _InMotionCommunication.RunArmTestAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA);
                    case BaseClasses.Executor.InMotionMethods.RunArmTestB:
                        return await _InMotionCommunication.RunArmTestAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB);
                    case BaseClasses.Executor.InMotionMethods.RunRackTest:
                        return await _InMotionCommunication.RunRackTestAsync(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.ManOpTowerA:
                        return await _InMotionCommunication.ManOpTowerAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA);
                    case BaseClasses.Executor.InMotionMethods.ManOpTowerB:
                        return await _InMotionCommunication.ManOpTowerAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB);
                    case BaseClasses.Executor.InMotionMethods.ManOpArmA:
                        return await _InMotionCommunication.ManOpArmAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA);
                    case BaseClasses.Executor.InMotionMethods.ManOpArmB:
                        return await _InMotionCommunication.ManOpArmAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB);
                    // Only the upward tower move is mapped here. The end position is passed as
                    // InMotionTowerEndPos.TowerUp together with the chosen tower.
                    case BaseClasses.Executor.InMotionMethods.MoveTowerAUp:
                        return await _InMotionCommunication.MoveTowerAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA, BaseClasses.Executor.InMotionTowerEndPos.TowerUp);
                    case BaseClasses.Executor.InMotionMethods.MoveTowerBUp:
                        return await _InMotionCommunication.MoveTowerAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB, BaseClasses.Executor.InMotionTowerEndPos.TowerUp);
                    case BaseClasses.Executor.InMotionMethods.GetRackType:
                        return await _InMotionCommunication.GetRackType(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.RunRackDetectionTest:
                        return await _InMotionCommunication.RunRackDetectionTestAsync(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.RunBeakerDetectionTestA:
                        return await _InMotionCommunication.RunBeakerDetectionTestAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA);
                    case BaseClasses.Executor.InMotionMethods.RunBeakerDetectionTestB:
                        return await _InMotionCommunication.RunBeakerDetectionTestAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB);
                    case BaseClasses.Executor.InMotionMethods.RunPxVialDetectionTest:
                        return await _InMotionCommunication.RunPxVialDetectionTestAsync(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.RunSmartSensorDetectionTestA:
                        return await _InMotionCommunication.RunSmartSensorDetectionTestAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA);
                    case BaseClasses.Executor.InMotionMethods.RunSmartSensorDetectionTestB:
                        return await _InMotionCommunication.RunSmartSensorDetectionTestAsync(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB);
                    // Pump tests pass the pump number as a plain integer literal, from 1 to 6, and
                    // not as an EInMotionPump value. RunPump3Test, for example, calls
                    // RunPumpTestAsync(token, 3).
                    case BaseClasses.Executor.InMotionMethods.RunPump1Test:
                        return await _InMotionCommunication.RunPumpTestAsync(_cancellationTokenSource.Token, 1);
                    case BaseClasses.Executor.InMotionMethods.RunPump2Test:
                        return await _InMotionCommunication.RunPumpTestAsync(_cancellationTokenSource.Token, 2);
                    case BaseClasses.Executor.InMotionMethods.RunPump3Test:
                        return await _InMotionCommunication.RunPumpTestAsync(_cancellationTokenSource.Token, 3);
                    case BaseClasses.Executor.InMotionMethods.RunPump4Test:
                        return await _InMotionCommunication.RunPumpTestAsync(_cancellationTokenSource.Token, 4);
                    case BaseClasses.Executor.InMotionMethods.RunPump5Test:
                        return await _InMotionCommunication.RunPumpTestAsync(_cancellationTokenSource.Token, 5);
                    case BaseClasses.Executor.InMotionMethods.RunPump6Test:
                        return await _InMotionCommunication.RunPumpTestAsync(_cancellationTokenSource.Token, 6);
                    // Stirrer tests follow the same pattern as the pump tests above, with integers
                    // 1 to 6 passed straight through.
                    case BaseClasses.Executor.InMotionMethods.RunStirrer1Test:
                        return await _InMotionCommunication.RunStirrerTestAsync(_cancellationTokenSource.Token, 1);
                    case BaseClasses.Executor.InMotionMethods.RunStirrer2Test:
                        return await _InMotionCommunication.RunStirrerTestAsync(_cancellationTokenSource.Token, 2);
                    case BaseClasses.Executor.InMotionMethods.RunStirrer3Test:
                        return await _InMotionCommunication.RunStirrerTestAsync(_cancellationTokenSource.Token, 3);
                    case BaseClasses.Executor.InMotionMethods.RunStirrer4Test:
                        return await _InMotionCommunication.RunStirrerTestAsync(_cancellationTokenSource.Token, 4);
                    case BaseClasses.Executor.InMotionMethods.RunStirrer5Test:
                        return await _InMotionCommunication.RunStirrerTestAsync(_cancellationTokenSource.Token, 5);
                    case BaseClasses.Executor.InMotionMethods.RunStirrer6Test:
                        return await _InMotionCommunication.RunStirrerTestAsync(_cancellationTokenSource.Token, 6);
                    // Cover-up tests cover numbers 1 to 4 only, again as plain integers.
                    case BaseClasses.Executor.InMotionMethods.RunCoverUp1Test:
                        return await _InMotionCommunication.RunCoverUpTestAsync(_cancellationTokenSource.Token, 1);
                    case BaseClasses.Executor.InMotionMethods.RunCoverUp2Test:
                        return await _InMotionCommunication.RunCoverUpTestAsync(_cancellationTokenSource.Token, 2);
                    case BaseClasses.Executor.InMotionMethods.RunCoverUp3Test:
                        return await _InMotionCommunication.RunCoverUpTestAsync(_cancellationTokenSource.Token, 3);
                    case BaseClasses.Executor.InMotionMethods.RunCoverUp4Test:
                        return await _InMotionCommunication.RunCoverUpTestAsync(_cancellationTokenSource.Token, 4);
                    // The awaited BeepAsync result, if there is one, is not returned. The case
                    // returns a boxed true as soon as the call completes without throwing, so
                    // callers get true and never null for a beep.
                    case BaseClasses.Executor.InMotionMethods.Beep:
                        await _InMotionCommunication.BeepAsync(_cancellationTokenSource.Token);
                        return true;
                    case BaseClasses.Executor.InMotionMethods.GetFunctionBoardCounter:
                        return await _InMotionCommunication.GetFunctionBoardCounterAsync(_cancellationTokenSource.Token);
                    // Adjustment routines are split into separate Start, Save, Reset and Step
                    // operations. Each is its own enum value and needs its own executor or Execute
                    // call, so the order of the steps is kept by the caller and not by this class.
                    case BaseClasses.Executor.InMotionMethods.StartXyAdjustment:
                        return await _InMotionCommunication.StartXyAdjustment(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.SaveXyAdjustment:
                        return await _InMotionCommunication.SaveXyAdjustment(_cancellationTokenSource.Token);
                    // Passes UintValue as it currently is, so the caller must set it before
                    // awaiting Execute for this case to send a value other than null.
                    case BaseClasses.Executor.InMotionMethods.StartZAdjustment:
                        return await _InMotionCommunication.StartZAdjustment(_cancellationTokenSource.Token, UintValue);
                    case BaseClasses.Executor.InMotionMethods.SaveZAdjustment:
                        return await _InMotionCommunication.SaveZAdjustment(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.CheckOppositeBeakerPosition:
                        return await _InMotionCommunication.CheckOppositeBeakerPosition(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.CheckLastBeakerPosition:
                        return await _InMotionCommunication.CheckLastBeakerPosition(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.ResetXyAdjustment:
                        return await _InMotionCommunication.ResetXyAdjustment(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.ResetZAdjustment:
                        return await _InMotionCommunication.ResetZAdjustment(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.ResetRotationAdjustment:
                        return await _InMotionCommunication.ResetRotationAdjustment(_cancellationTokenSource.Token);
                    // Arm adjustment steps pass the tower and a direction flag. StepIn is true and
                    // StepOut is false, for both towers.
                    case BaseClasses.Executor.InMotionMethods.ArmAAdjustmentStepIn:
                        return await _InMotionCommunication.ArmAdjustmentStep(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA, true);
                    case BaseClasses.Executor.InMotionMethods.ArmBAdjustmentStepIn:
                        return await _InMotionCommunication.ArmAdjustmentStep(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB, true);
                    case BaseClasses.Executor.InMotionMethods.ArmAAdjustmentStepOut:
                        return await _InMotionCommunication.ArmAdjustmentStep(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA, false);
                    case BaseClasses.Executor.InMotionMethods.ArmBAdjustmentStepOut:
                        return await _InMotionCommunication.ArmAdjustmentStep(_cancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB, false);
                    // Clockwise sends false and counter-clockwise sends true, which matches the
                    // ManOpRack cases above.
                    case BaseClasses.Executor.InMotionMethods.RotateRackCw:
                        return await _InMotionCommunication.RackAdjustmentStep(_cancellationTokenSource.Token, false);
                    case BaseClasses.Executor.InMotionMethods.RotateRackCcw:
                        return await _InMotionCommunication.RackAdjustmentStep(_cancellationTokenSource.Token, true);
                    // StepUp passes true and StepDown passes false, for both the normal and the PX
                    // rotation adjustment.
                    case BaseClasses.Executor.InMotionMethods.RotationAdjustmentStepUp:
                        return await _InMotionCommunication.RotationAdjustmentStep(_cancellationTokenSource.Token, true);
                    case BaseClasses.Executor.InMotionMethods.RotationAdjustmentStepDown:
                        return await _InMotionCommunication.RotationAdjustmentStep(_cancellationTokenSource.Token, false);
                    case BaseClasses.Executor.InMotionMethods.PxRotationAdjustmentStepUp:
                        return await _InMotionCommunication.PxRotationAdjustmentStep(_cancellationTokenSource.Token, true);
                    case BaseClasses.Executor.InMotionMethods.PxRotationAdjustmentStepDown:
                        return await _InMotionCommunication.PxRotationAdjustmentStep(_cancellationTokenSource.Token, false);
                    case BaseClasses.Executor.InMotionMethods.StartRotationAdjustment:
                        return await _InMotionCommunication.StartRotationAdjustment(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StartPxRotationAdjustment:
                        return await _InMotionCommunication.StartPxRotationAdjustment(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.SaveRotationAdjustment:
                        return await _InMotionCommunication.SaveRotationAdjustment(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.SavePxRotationAdjustment:
                        return await _InMotionCommunication.SavePxRotationAdjustment(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.CheckRotationAdjustment:
                        return await _InMotionCommunication.CheckRotationAdjustment(_cancellationTokenSource.Token);
                    // The KF heater-related cases pair up as Start and Stop calls that take only
                    // the token. Nothing here stops an earlier Start automatically, so each Stop
                    // has to be requested as its own operation.
                    case BaseClasses.Executor.InMotionMethods.StartKfAirPump:
                        return await _InMotionCommunication.StartKfAirPump(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StopKfAirPump:
                        return await _InMotionCommunication.StopKfAirPump(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StartKfOvenFan:
                        return await _InMotionCommunication.StartKfOvenFan(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StopKfOvenFan:
                        return await _InMotionCommunication.StopKfOvenFan(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StartKfHeatingTube:
                        return await _InMotionCommunication.StartKfHeatingTube(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StopKfHeatingTube:
                        return await _InMotionCommunication.StopKfHeatingTube(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StartKfStopValve:
                        return await _InMotionCommunication.StartKfStopValve(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StopKfStopValve:
                        return await _InMotionCommunication.StopKfStopValve(_cancellationTokenSource.Token);
                    // Directional pump starts pass the pump, the speed argument of Execute, and a
                    // direction value. All Cw cases pass 0 and all Ccw cases from the next block
                    // pass 0x01, so the last argument is the only difference between the two
                    // blocks. For example, an executor built with RunPump4Cw and awaited as
                    // Execute(50) calls StartPumpWithDirection(token, EInMotionPump4, 50, 0).
                    case BaseClasses.Executor.InMotionMethods.RunPump1Cw:
                        return await _InMotionCommunication.StartPumpWithDirection(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump1, speed, 0);
                    case BaseClasses.Executor.InMotionMethods.RunPump2Cw:
                        return await _InMotionCommunication.StartPumpWithDirection(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump2, speed, 0);
                    case BaseClasses.Executor.InMotionMethods.RunPump3Cw:
                        return await _InMotionCommunication.StartPumpWithDirection(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump3, speed, 0);
                    case BaseClasses.Executor.InMotionMethods.RunPump4Cw:
                        return await _InMotionCommunication.StartPumpWithDirection(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump4, speed, 0);
                    case BaseClasses.Executor.InMotionMethods.RunPump5Cw:
                        return await _InMotionCommunication.StartPumpWithDirection(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump5, speed, 0);
                    case BaseClasses.Executor.InMotionMethods.RunPump6Cw:
                        return await _InMotionCommunication.StartPumpWithDirection(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump6, speed, 0);
                    // Same six pumps as the Cw block, with 0x01 as the last argument. Execute()
                    // with no argument sends speed 0, for example StartPumpWithDirection(token,
                    // EInMotionPump6, 0, 0x01) for RunPump6Ccw.
                    case BaseClasses.Executor.InMotionMethods.RunPump1Ccw:
                        return await _InMotionCommunication.StartPumpWithDirection(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump1, speed, 0x01);
                    case BaseClasses.Executor.InMotionMethods.RunPump2Ccw:
                        return await _InMotionCommunication.StartPumpWithDirection(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump2, speed, 0x01);
                    case BaseClasses.Executor.InMotionMethods.RunPump3Ccw:
                        return await _InMotionCommunication.StartPumpWithDirection(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump3, speed, 0x01);
                    case BaseClasses.Executor.InMotionMethods.RunPump4Ccw:
                        return await _InMotionCommunication.StartPumpWithDirection(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump4, speed, 0x01);
                    case BaseClasses.Executor.InMotionMethods.RunPump5Ccw:
                        return await _InMotionCommunication.StartPumpWithDirection(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump5, speed, 0x01);
                    case BaseClasses.Executor.InMotionMethods.RunPump6Ccw:
                        return await _InMotionCommunication.StartPumpWithDirection(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump6, speed, 0x01);
                    // Stopping a pump takes only the pump value, with no direction, so one stop
                    // case covers a pump started either way.
                    case BaseClasses.Executor.InMotionMethods.StopPump1:
                        return await _InMotionCommunication.StopPump(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump1);
                    case BaseClasses.Executor.InMotionMethods.StopPump2:
                        return await _InMotionCommunication.StopPump(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump2);
                    case BaseClasses.Executor.InMotionMethods.StopPump3:
                        return await _InMotionCommunication.StopPump(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump3);
                    case BaseClasses.Executor.InMotionMethods.StopPump4:
                        return await _InMotionCommunication.StopPump(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump4);
                    case BaseClasses.Executor.InMotionMethods.StopPump5:
                        return await _InMotionCommunication.StopPump(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump5);
                    case BaseClasses.Executor.InMotionMethods.StopPump6:
                        return await _InMotionCommunication.StopPump(_cancellationTokenSource.Token, EInMotionPump.EInMotionPump6);
                    // Stirrer starts take the speed argument of Execute. As with the pumps,
                    // calling Execute() without an argument passes 0.
                    case BaseClasses.Executor.InMotionMethods.RunStirrer1:
                        return await _InMotionCommunication.StartStirrerAsync(_cancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer1, speed);
                    case BaseClasses.Executor.InMotionMethods.RunStirrer2:
                        return await _InMotionCommunication.StartStirrerAsync(_cancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer2, speed);
                    case BaseClasses.Executor.InMotionMethods.RunStirrer3:
                        return await _InMotionCommunication.StartStirrerAsync(_cancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer3, speed);
                    case BaseClasses.Executor.InMotionMethods.RunStirrer4:
                        return await _InMotionCommunication.StartStirrerAsync(_cancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer4, speed);
                    case BaseClasses.Executor.InMotionMethods.RunStirrer5:
                        return await _InMotionCommunication.StartStirrerAsync(_cancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer5, speed);
                    case BaseClasses.Executor.InMotionMethods.RunStirrer6:
                        return await _InMotionCommunication.StartStirrerAsync(_cancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer6, speed);
                    // Stop calls for stirrers 1 to 6, each passing only the stirrer value.
                    case BaseClasses.Executor.InMotionMethods.StopStirrer1:
                        return await _InMotionCommunication.StopStirrerAsync(_cancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer1);
                    case BaseClasses.Executor.InMotionMethods.StopStirrer2:
                        return await _InMotionCommunication.StopStirrerAsync(_cancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer2);
                    case BaseClasses.Executor.InMotionMethods.StopStirrer3:
                        return await _InMotionCommunication.StopStirrerAsync(_cancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer3);
                    case BaseClasses.Executor.InMotionMethods.StopStirrer4:
                        return await _InMotionCommunication.StopStirrerAsync(_cancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer4);
                    case BaseClasses.Executor.InMotionMethods.StopStirrer5:
                        return await _InMotionCommunication.StopStirrerAsync(_cancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer5);
                    case BaseClasses.Executor.InMotionMethods.StopStirrer6:
                        return await _InMotionCommunication.StopStirrerAsync(_cancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer6);
                    // The reader tests map Outer to eInMotionDataOptionReader_Barcode1, Inner to
                    // eInMotionDataOptionReader_Barcode2 and Px to
                    // eInMotionDataOptionReader_BarcodePX.
                    case BaseClasses.Executor.InMotionMethods.RunBarcodeOuterTest:
                        return await _InMotionCommunication.RunBarcodeReaderTestAsync(_cancellationTokenSource.Token, EInMotionDataOptionReader.eInMotionDataOptionReader_Barcode1);
                    case BaseClasses.Executor.InMotionMethods.RunBarcodeInnerTest:
                        return await _InMotionCommunication.RunBarcodeReaderTestAsync(_cancellationTokenSource.Token, EInMotionDataOptionReader.eInMotionDataOptionReader_Barcode2);
                    case BaseClasses.Executor.InMotionMethods.RunBarcodePxTest:
                        return await _InMotionCommunication.RunBarcodeReaderTestAsync(_cancellationTokenSource.Token, EInMotionDataOptionReader.eInMotionDataOptionReader_BarcodePX);
                    // The RFID tests use the same outer/inner mapping: Outer goes to
                    // eInMotionDataOptionReader_Rfid1 and Inner to
                    // eInMotionDataOptionReader_Rfid2.
                    case BaseClasses.Executor.InMotionMethods.RunSmartSampleOuterTest:
                        return await _InMotionCommunication.RunRfIdReaderTestAsync(_cancellationTokenSource.Token, EInMotionDataOptionReader.eInMotionDataOptionReader_Rfid1);
                    case BaseClasses.Executor.InMotionMethods.RunSmartSampleInnerTest:
                        return await _InMotionCommunication.RunRfIdReaderTestAsync(_cancellationTokenSource.Token, EInMotionDataOptionReader.eInMotionDataOptionReader_Rfid2);
                    // Reads UintValue, like StartZAdjustment. Since the field is not reset, a
                    // value set for StartZAdjustment on the same instance would also be used here.
                    case BaseClasses.Executor.InMotionMethods.ZAdjustmentMoveToBeaker:
                        return await _InMotionCommunication.ZAdjustmentMoveToBeaker(_cancellationTokenSource.Token, UintValue);
                    // The oven temperature test and the gas flow test both take FloatValue as
                    // their only input, so a caller that reuses an instance must overwrite
                    // FloatValue before each call.
                    case BaseClasses.Executor.InMotionMethods.RunOvenTemperatureTest:
                        return await _InMotionCommunication.SetTargetTemperatureAndSlope(_cancellationTokenSource.Token, FloatValue);
                    case BaseClasses.Executor.InMotionMethods.RunGasFlowTest:
                        return await _InMotionCommunication.SetGasFlowRate(_cancellationTokenSource.Token, FloatValue);
                    case BaseClasses.Executor.InMotionMethods.StopOven:
                        return await _InMotionCommunication.StopOven(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StopGasFlow:
                        return await _InMotionCommunication.StopGasFlow(_cancellationTokenSource.Token);
                    // The gas flow adjustment is split into Start, PartTwo, Perform and Save. Each
                    // step is a separate operation, and the caller has to run them in order.
                    case BaseClasses.Executor.InMotionMethods.StartGasFlowAdjustment:
                        return await _InMotionCommunication.StartGasFlowAdjustment(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StartGasFlowAdjustmentPartTwo:
                        return await _InMotionCommunication.StartGasFlowAdjustmentPartTwo(_cancellationTokenSource.Token);
                    // The only case that reads IntValue. It sends IntValue, which is 0 if never
                    // set, together with FloatValue, which is null if never set.
                    case BaseClasses.Executor.InMotionMethods.PerformGasFlowAdjustment:
                        return await _InMotionCommunication.PerformGasFlowAdjustment(_cancellationTokenSource.Token, IntValue, FloatValue);
                    // Makes two device calls in sequence. The StopGasFlow result is discarded. If
                    // StopGasFlow throws, SaveGasFlowAdjustment is never reached and the catch
                    // turns the failure into a CommandFailedException, so the adjustment is not
                    // saved.
                    case BaseClasses.Executor.InMotionMethods.SaveGasFlowAdjustment:
                        await _InMotionCommunication.StopGasFlow(_cancellationTokenSource.Token);  //this is needed to stop GasFlowAdjustment
                        return await _InMotionCommunication.SaveGasFlowAdjustment(_cancellationTokenSource.Token);
                    // PX pump starts take the pump kind and UintValue, with the token passed last
                    // rather than first. If you add a case here, follow that argument order.
                    case BaseClasses.Executor.InMotionMethods.StartFillPump:
                        return await _InMotionCommunication.StartPxPump(EInMotionPXPump.eInMotionPXFillPump, UintValue, _cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StartRinsePump:
                        return await _InMotionCommunication.StartPxPump(EInMotionPXPump.eInMotionPXRinsePump, UintValue, _cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StartDryPump:
                        return await _InMotionCommunication.StartPxPump(EInMotionPXPump.eInMotionPXDryPump, UintValue, _cancellationTokenSource.Token);
                    // PX pump stops take the pump kind and the token only, again with the token
                    // last.
                    case BaseClasses.Executor.InMotionMethods.StopFillPump:
                        return await _InMotionCommunication.StopPxPump(EInMotionPXPump.eInMotionPXFillPump, _cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StopRinsePump:
                        return await _InMotionCommunication.StopPxPump(EInMotionPXPump.eInMotionPXRinsePump, _cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StopDryPump:
                        return await _InMotionCommunication.StopPxPump(EInMotionPXPump.eInMotionPXDryPump, _cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StartStandardPxTest:
                        return await _InMotionCommunication.StartPxStandardTest(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StartExtendedPxTest:
                        return await _InMotionCommunication.StartPxExtendedTest(_cancellationTokenSource.Token);
                    // Both the standard and the extended PX test stop through the same StopPxTest
                    // call, so stopping cannot tell which test type was started.
                    case BaseClasses.Executor.InMotionMethods.StopStandardPxTest:
                    case BaseClasses.Executor.InMotionMethods.StopExtendedPxTest:
                        return await _InMotionCommunication.StopPxTest(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.StartPxSafetyCoverTest:
                        return await _InMotionCommunication.StartPxSafetyCoverTest(_cancellationTokenSource.Token);
                    // The PX rinsing station adjustment follows the same Start, Save, Reset and
                    // Step pattern as the other adjustments. Its step cases pass true for StepIn
                    // and false for StepOut.
                    case BaseClasses.Executor.InMotionMethods.StartPxRinsingStationAdjustment:
                        return await _InMotionCommunication.StartPxRinsingStationAdjustment(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.SavePxRinsingStationAdjustment:
                        return await _InMotionCommunication.SavePxRinsingStationAdjustment(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.ResetPxRinsingStationAdjustment:
                        return await _InMotionCommunication.ResetPxRinsingStationAdjustment(_cancellationTokenSource.Token);
                    case BaseClasses.Executor.InMotionMethods.PxRinsingStationArmAdjustmentStepIn:
                        return await _InMotionCommunication.PxRinsingStationArmAdjustmentStep(_cancellationTokenSource.Token, true);
                    case BaseClasses.Executor.InMotionMethods.PxRinsingStationArmAdjustmentStepOut:
                        return await _InMotionCommunication.PxRinsingStationArmAdjustmentStep(_cancellationTokenSource.Token, false);
                    // An operation value with no case above returns null without touching the
                    // device and without throwing. Callers therefore cannot tell an unmapped
                    // operation apart from a device call that itself returned null.
                    default:
                        return null;
                }
            }
            catch (Exception)
            {
                // Replaces any caught exception with a new CommandFailedException that carries
                // none of the original details, so callers see a single failure type for device
                // errors, null collaborators and cancellation alike.
                throw new CommonBaseClasses.CommandFailedException();
            }
        }
    }
}
