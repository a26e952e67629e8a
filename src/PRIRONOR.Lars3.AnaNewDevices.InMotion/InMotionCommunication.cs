/*
 * Adapts an ICore to IInMotionCommunication. It caches the core's connection as an
 * InMotionServiceUsbConnection and forwards each service, diagnostics, adjustment and actuator
 * request to that cached object. The cached connection is the only mutable state: the constructor
 * sets it, UpdateConnection replaces it, and ReconnectAsync and SetDeviceType refresh it after the
 * core reconnects. Connect and disconnect go through the core, while device requests go through
 * the cached connection, read at the moment each call starts. Among the device requests, only
 * MoveTowerAsync, the two beaker position checks and SetDeviceType add steps or choose between
 * calls. The rest forward their arguments and results unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using inMotionService;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.InMotionServiceUsbConnector;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion
{
    /// <summary>
    /// This class forwards service and diagnostics requests to the USB connection held by the core.
    /// Every device call maps any exception, cancellation included, to a bare
    /// CommandFailedException, and the original exception is not kept. Device-level errors returned
    /// as InMotionError values are passed back unchecked.
    /// </summary>
    public class InMotionCommunication : IInMotionCommunication, ISharedExtension
    {
        /// <summary>
        /// Used only for the connection lifecycle. DisconnectAsync and ReconnectAsync go to the
        /// core, and UpdateConnection reads its Connection property again.
        /// </summary>
        private readonly ICore _core;
        /// <summary>
        /// This is the target of every device request. It is not readonly because UpdateConnection
        /// swaps it. Each method reads it when called, so a call already awaiting keeps the
        /// reference it read, even if a swap happens meanwhile.
        /// </summary>
        private InMotionServiceUsbConnection _connection;

        public InMotionCommunication(ICore core)
        {
            // Only the core is null-checked. The connection it carries may still be of another
            // type.
            if (core == null)
            {
                // The constructor throws here before any field is set, so no instance exists with
                // a null _core.
                throw new ArgumentNullException(nameof(core));
            }

            // The "as" cast yields null when the core's connection is of another type. No
            // exception is raised here, so every later call then fails inside its try block and
            // surfaces as CommandFailedException.
            var connection = core.Connection as InMotionServiceUsbConnection;

            // Both fields are set only after the null check. A constructed instance always has a
            // core, but _connection may still be null.
            _core = core;
            _connection = connection;
        }

        /// <summary>
        /// Unlike the device commands, this has no try/catch. Exceptions from the core pass through
        /// unchanged.
        /// </summary>
        public async Task DisconnectAsync(CancellationToken cancellationToken)
        {
            // _connection is not cleared here. After a disconnect, the wrappers still call the old
            // connection object until ReconnectAsync or UpdateConnection replaces it.
            await _core.DisconnectAsync(cancellationToken);
        }

        public async Task ReconnectAsync(CancellationToken cancellationToken)
        {
            // If the core reconnect throws, UpdateConnection never runs and _connection keeps the
            // previous object. A CommandFailedException from UpdateConnection reaches the caller
            // as is, because this method has no catch.
            await _core.ReconnectAsync(cancellationToken);
            // Refreshing must follow the core reconnect, so that _connection matches whatever
            // core.Connection holds afterwards.
            UpdateConnection();
        }

        public void UpdateConnection()
        {
            // _connection is replaced only when the core holds an InMotionServiceUsbConnection.
            // Otherwise this throws and the previous _connection is kept.
            if (!(_core.Connection is InMotionServiceUsbConnection connection))
            {
                // This is thrown with no message and no inner exception, the same form the
                // wrappers use. Callers therefore cannot tell a wrong connection type from a
                // failed device call by the exception alone.
                throw new CommandFailedException();
            }

            _connection = connection;
        }

        /// <summary>
        /// This may return null if the core's connection was not a USB connection at construction
        /// and no successful UpdateConnection has followed.
        /// </summary>
        public InMotionServiceUsbConnection GetInMotionConnection()
        {
            // The cached object is handed out as is. Callers who use it directly go around the
            // exception mapping done by the wrappers in this class.
            return _connection;
        }

        public async Task<InMotionInstrumentInfo> GetInstrumentInfoAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Cancellation through the token is also caught below, so callers see
                // CommandFailedException, not OperationCanceledException.
                return await _connection.GetInstrumentInfoAsync(cancellationToken);
            }
            catch (Exception)
            {
                // The throw sits inside an async method, so the new exception is stored on the
                // returned task and is raised when the caller awaits it, not when the method is
                // first called.
                throw new CommandFailedException();
            }

        }

            /// <summary>
            /// The diagnostics result object is handed back as the connection returned it, with no
            /// inspection in this layer.
            /// </summary>
            public async Task<InMotionDiagnosticsResults> GetInstrumentDiagnosticsResultsAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.GetInstrumentDiagnosticsResultsAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }


        /// <summary>
        /// This is a single forwarded call, and the production info object is returned as received.
        /// </summary>
        public async Task<InMotionProductionInfo> GetProductionInfoAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.GetProductionInfoAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// The date comes back as a string and is not parsed here, so its format is whatever the
        /// connection delivers.
        /// </summary>
        public async Task<string> GetNextServiceDateAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.GetNextServiceDateAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }
        /// <summary>
        /// This takes the same path as GetNextServiceDateAsync, but through the connection's
        /// last-service member. Nothing is parsed here either.
        /// </summary>
        public async Task<string> GetLastServiceDateAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.GetLastServiceDateAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// The date is passed as a string with no format check in this layer.
        /// </summary>
        public async Task<InMotionError> SetNextServiceDateAsync(CancellationToken cancellationToken, string nextServiceDate)
        {
            try
            {
                // Argument order is kept: token first, then the date string. A null string is
                // forwarded to the connection as is.
                return await _connection.SetNextServiceDateAsync(cancellationToken, nextServiceDate);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        /// <summary>
        /// This is the counterpart of SetNextServiceDateAsync. The string goes through unchecked,
        /// and the device's InMotionError is the result.
        /// </summary>
        public async Task<InMotionError> SetLastServiceDateAsync(CancellationToken cancellationToken, string lastServiceDate)
        {
            try
            {
                return await _connection.SetLastServiceDateAsync(cancellationToken, lastServiceDate);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// The uint from the connection is returned with no scaling or range check in this layer.
        /// </summary>
        public async Task<uint> GetBeakerHeightInMmAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.GetBeakerHeightInMmAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        /// <summary>
        /// The serial number is forwarded unvalidated. The device's answer comes back as
        /// InMotionError.
        /// </summary>
        public async Task<InMotionError> SetSerialNumberAsync(CancellationToken cancellationToken, string serialNumber)
        {
            try
            {
                return await _connection.SetSerialNumberAsync(cancellationToken, serialNumber);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// This goes to the connection's ResetMechanicsAsync. The two beaker position checks
        /// further down call ResetMechanics instead, which is a different member.
        /// </summary>
        public async Task<InMotionError> ResetMechanicsAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.ResetMechanicsAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// This reads the rack type through GetRackType on the connection. DetectRackType and
        /// GetRackTypeAndInfo use separate members, and GetRackTypeAndInfo returns an
        /// InMotionRackType rather than the enum.
        /// </summary>
        public async Task<EModernTimes_RackType> GetRackType(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.GetRackType(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// The InMotionRackType result is returned as received, and no fields of it are read here.
        /// </summary>
        public async Task<InMotionRackType> GetRackTypeAndInfo(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.GetRackTypeAndInfo(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// The wrapper name ends in Async, but it calls CheckPowerSupply on the connection. The
        /// result object is passed back unchanged.
        /// </summary>
        public async Task<InMotionPowerSupplyResults> CheckPowerSupplyAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.CheckPowerSupply(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// Tolerance values arrive in an InMotionTolerances object. Nothing in this class compares
        /// test results against them.
        /// </summary>
        public async Task<InMotionTolerances> GetTolerances(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.GetTolerances(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        /// <summary>
        /// This forwards to RunUsbTest, the connection member without the Async suffix.
        /// </summary>
        public async Task<InMotionUsbResults> RunUsbTestAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.RunUsbTest(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// Only an InMotionError comes back, so the test outcome is whatever that value carries. It
        /// is not checked here.
        /// </summary>
        public async Task<InMotionError> RunStatusTestAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.RunStatusTest(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// isCCW is handed through as given. This class keeps no record of the rack's direction or
        /// position.
        /// </summary>
        public async Task<InMotionError> ManOpRackAsync(CancellationToken cancellationToken, bool isCCW)
        {
            try
            {
                return await _connection.ManOpRackAsync(cancellationToken, isCCW);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// Unlike ManOpRackAsync, the result is a bool from the connection, returned as is.
        /// </summary>
        public async Task<bool> StopRackDriveAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.StopRackDriveAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// The tower selector is forwarded untouched, and the results come as an
        /// InMotionTowerResults object.
        /// </summary>
        public async Task<InMotionTowerResults> RunTowerTestAsync(CancellationToken cancellationToken, EInMotionTower tower)
        {
            try
            {
                return await _connection.RunTowerTestAsync(cancellationToken, tower);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// This has the same shape as RunTowerTestAsync, taking a tower selector, but it returns
        /// arm results.
        /// </summary>
        public async Task<InMotionArmResults> RunArmTestAsync(CancellationToken cancellationToken, EInMotionTower tower)
        {
            try
            {
                return await _connection.RunArmTestAsync(cancellationToken, tower);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// There is no tower parameter here. The rack test is a single call that takes only the
        /// token.
        /// </summary>
        public async Task<InMotionRackDriveResults> RunRackTestAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.RunRackTestAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        public async Task<InMotionError> ManOpArmAsync(CancellationToken cancellationToken, EInMotionTower tower)
        {
            try
            {
                // IsArmAvailable is not called first. Callers that need that check make it
                // themselves before a manual arm operation.
                return await _connection.ManOpArmAsync(cancellationToken, tower);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        public async Task<InMotionError> ManOpTowerAsync(CancellationToken cancellationToken, EInMotionTower tower)
        {
            try
            {
                // As with ManOpArmAsync, no availability check precedes the call, and the tower
                // enum goes through as given.
                return await _connection.ManOpTowerAsync(cancellationToken, tower);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// Dispatches on the target end position. Only TowerUp and TowerDown reach the device.
        /// </summary>
        public async Task<bool> MoveTowerAsync(CancellationToken cancellationToken, EInMotionTower tower, InMotionTowerEndPos towerEndPos)
        {
            try
            {
                // For example, TowerDown calls MoveTowerDownAsync and returns its bool. The tower
                // argument is passed to whichever branch runs.
                switch (towerEndPos)
                {
                    case InMotionTowerEndPos.TowerUp:
                        return await _connection.MoveTowerUpAsync(cancellationToken, tower);

                    case InMotionTowerEndPos.TowerDown:
                        return await _connection.MoveTowerDownAsync(cancellationToken, tower);

                    // Any value other than up or down returns false without sending a command to
                    // the device.
                    default:
                        return false;
                }
            }
            catch (Exception)
            {
                // Only the two device branches can throw. A false from the default branch is
                // returned as a normal result and never becomes an exception.
                throw new CommandFailedException();
            }

        }

        public async Task<InMotionRackResults> RunRackDetectionTestAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The rack detection result object is returned without inspection.
                return await _connection.RunRackDetectionTestAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        public async Task<InMotionError> RunBeakerDetectionTestAsync(CancellationToken cancellationToken, EInMotionTower tower)
        {
            try
            {
                // Only an InMotionError comes back for the selected tower. No result object is
                // built here.
                return await _connection.RunBeakerDetectionTestAsync(cancellationToken, tower);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<InMotionPXVialDetectionResults> RunPxVialDetectionTestAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Unlike the beaker and smart sensor detection tests nearby, this takes no tower
                // and returns a PX-specific result object.
                return await _connection.RunPxVialDetectionTestAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<InMotionError> RunSmartSensorDetectionTestAsync(CancellationToken cancellationToken, EInMotionTower tower)
        {
            try
            {
                // This takes the same form as RunBeakerDetectionTestAsync: a tower selector in, an
                // InMotionError out.
                return await _connection.RunSmartSensorDetectionTestAsync(cancellationToken, tower);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }
        public async Task<InMotionPumpResults> RunPumpTestAsync(CancellationToken cancellationToken, int index)
        {
            try
            {
                // The int index is forwarded without a range check. A negative or too-large index
                // reaches the connection unchanged.
                return await _connection.RunPumpTestAsync(cancellationToken, index);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<InMotionStirrerResults> RunStirrerTestAsync(CancellationToken cancellationToken, int index)
        {
            try
            {
                // The index handling matches RunPumpTestAsync: an int passed through unchecked.
                return await _connection.RunStirrerTestAsync(cancellationToken, index);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<InMotionCoverUpResults> RunCoverUpTestAsync(CancellationToken cancellationToken, int index)
        {
            try
            {
                // The cover-up index is likewise an unchecked int.
                return await _connection.RunCoverUpTestAsync(cancellationToken, index);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<bool> BeepAsync(CancellationToken cancellationToken)
        {
            try
            {
                // This is a single call with no parameters besides the token, and its bool result
                // is returned as given.
                return await _connection.BeepAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }
        public async Task<uint> GetFunctionBoardCounterAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The counter is read fresh from the connection on each call. Nothing is cached
                // here.
                return await _connection.GetFunctionBoardCounterAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<uint> GetDataBoardCounterAsync(CancellationToken cancellationToken)
        {
            try
            {
                // This follows the same path as GetFunctionBoardCounterAsync, through the data
                // board member.
                return await _connection.GetDataBoardCounterAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<bool> HasFunctionBoard1Async(CancellationToken cancellationToken)
        {
            try
            {
                // Each Has… query is its own request to the connection. Nothing is cached, so
                // repeated calls ask again.
                return await _connection.HasFunctionBoard1Async(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<bool> HasFunctionBoard2Async(CancellationToken cancellationToken)
        {
            try
            {
                // This is the same pattern as HasFunctionBoard1Async, through the member for the
                // second board.
                return await _connection.HasFunctionBoard2Async(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<bool> HasKfFunctionBoardAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The bool from the connection is returned without combining it with the other
                // board queries.
                return await _connection.HasKfFunctionBoardAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }


        public async Task<bool> HasPxFunctionBoardAsync(CancellationToken cancellationToken)
        {
            try
            {
                // This is independent of the KF query above. Both may be called, and each makes
                // its own request.
                return await _connection.HasPxFunctionBoardAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<bool> IsRackDriveAvailable(CancellationToken cancellationToken)
        {
            try
            {
                // The availability flag is not stored. ManOpRackAsync and RackAdjustmentStep do
                // not consult it.
                return await _connection.IsRackDriveAvailable(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<bool> IsTowerAvailable(CancellationToken cancellationToken, EInMotionTower eInMotionTower)
        {
            try
            {
                // The tower enum is passed as given, and the bool result is not remembered for
                // later calls.
                return await _connection.IsTowerAvailable(cancellationToken, eInMotionTower);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }
        public async Task<bool> IsArmAvailable(CancellationToken cancellationToken, EInMotionTower eInMotionTower)
        {
            try
            {
                // This has the same shape as IsTowerAvailable, asking about the arm of the
                // selected tower.
                return await _connection.IsArmAvailable(cancellationToken, eInMotionTower);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }
        public async Task<InMotionError> StartXyAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // Start, Save and Reset for the XY adjustment are separate forwards. This class
                // keeps no adjustment state, so the order of calls is left to the caller.
                return await _connection.StartXyAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> SaveXyAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // Saving goes straight to the connection, and the device's InMotionError is the
                // only report of the outcome.
                return await _connection.SaveXyAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<InMotionError> SaveZAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // The Z adjustment save, like the XY one, carries no state from StartZAdjustment
                // in this class.
                return await _connection.SaveZAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        /// <summary>
        /// A null beakerHeight is passed through unchanged.
        /// </summary>
        public async Task<InMotionError> StartZAdjustment(CancellationToken cancellationToken, uint? beakerHeight)
        {
            try
            {
                return await _connection.StartZAdjustment(cancellationToken, beakerHeight);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<FinalInspectionMotorAdjustmentResults> ArmAdjustmentStep(CancellationToken cancellationToken, EInMotionTower inMotionTower, bool moveArmIn)
        {
            try
            {
                // moveArmIn is passed through as the direction flag, and the tower selects which
                // arm. Each call makes a single step.
                return await _connection.ArmAdjustmentStep(cancellationToken, inMotionTower, moveArmIn);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<FinalInspectionMotorAdjustmentResults> RackAdjustmentStep(CancellationToken cancellationToken, bool rotateCCW)
        {
            try
            {
                // rotateCCW goes through unchanged. Repeated steps are separate calls with
                // separate results.
                return await _connection.RackAdjustmentStep(cancellationToken, rotateCCW);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> CheckOppositeBeakerPosition(CancellationToken cancellationToken)
        {
            try
            {
                // Mechanics are reset first, and the reset's return value is discarded. If the
                // reset throws, the check never runs and the caller gets CommandFailedException.
                await _connection.ResetMechanics(cancellationToken);
                // This runs only after ResetMechanics has completed, since each await finishes
                // before the next call starts.
                return await _connection.CheckOppositeBeakerPosition(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> CheckLastBeakerPosition(CancellationToken cancellationToken)
        {
            try
            {
                // Mechanics are reset first, as in CheckOppositeBeakerPosition, and the reset's
                // result is ignored. A throw from either call becomes CommandFailedException.
                await _connection.ResetMechanics(cancellationToken);
                return await _connection.CheckLastBeakerPosition(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<InMotionError> ResetXyAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // The XY reset is independent of StartXyAdjustment and SaveXyAdjustment. It may be
                // called at any point.
                return await _connection.ResetXyAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> ResetZAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // This resets the Z adjustment through its own connection member, with the result
                // passed back as is.
                return await _connection.ResetZAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> ResetRotationAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // This is the rotation counterpart of the two resets above. No PX variant of the
                // rotation reset exists in this class.
                return await _connection.ResetRotationAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<FinalInspectionMotorAdjustmentResults> RotationAdjustmentStep(CancellationToken cancellationToken, bool moveUp)
        {
            try
            {
                // moveUp is forwarded as the direction flag for one rotation step.
                return await _connection.RotationAdjustmentStep(cancellationToken, moveUp);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<FinalInspectionMotorAdjustmentResults> PxRotationAdjustmentStep(CancellationToken cancellationToken, bool moveUp)
        {
            try
            {
                // This has the same parameters as RotationAdjustmentStep but calls the PX member
                // of the connection.
                return await _connection.PxRotationAdjustmentStep(cancellationToken, moveUp);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> StartRotationAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // Rotation adjustment start, step, save and check are separate calls. Nothing here
                // enforces their sequence.
                return await _connection.StartRotationAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<InMotionError> StartPxRotationAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // This is the PX counterpart of StartRotationAdjustment and returns an
                // InMotionError.
                return await _connection.StartPxRotationAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> SaveRotationAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // Save returns only an InMotionError, unlike the PX save below.
                return await _connection.SaveRotationAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionPXRotationAdjRes> SavePxRotationAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // The PX save returns an InMotionPXRotationAdjRes object rather than an
                // InMotionError. It is passed on as received.
                return await _connection.SavePxRotationAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<InMotionError> CheckRotationAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // The check result is forwarded as an InMotionError, with no retry or comparison
                // here.
                return await _connection.CheckRotationAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> OpenPXValve(EInMotionPXValve pxValve, CancellationToken cancellationToken)
        {
            try
            {
                // pxValve comes first and the token last, matching the order in which the
                // connection's OpenPXValve takes them.
                return await _connection.OpenPXValve(pxValve, cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<InMotionError> ClosePXValve(EInMotionPXValve pxValve, CancellationToken cancellationToken)
        {
            try
            {
                // This mirrors OpenPXValve, using the same argument order and result type.
                return await _connection.ClosePXValve(pxValve, cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<System.Collections.Generic.Dictionary<EInMotionPXValve, bool>> GetPxAllValveStates(CancellationToken cancellationToken)
        {
            try
            {
                // The dictionary is returned as received. This layer neither builds nor copies
                // one.
                return await _connection.GetPxAllValveStates(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<InMotionPXStats> GetPxStatistics(CancellationToken cancellationToken)
        {
            try
            {
                // The statistics object is passed back without reading any of its values.
                return await _connection.GetPxStatistics(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> StartPxRinsingStationAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // The rinsing station start, arm step, save and reset calls are independent
                // forwards with no state kept between them.
                return await _connection.StartPxRinsingStationAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<InMotionRinsingStationAdjRes> SavePxRinsingStationAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // Saving returns an InMotionRinsingStationAdjRes object rather than an
                // InMotionError.
                return await _connection.SavePxRinsingStationAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> ResetPxRinsingStationAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // This resets the rinsing station adjustment through its own member, and the
                // result is not checked.
                return await _connection.ResetPxRinsingStationAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<FinalInspectionMotorAdjustmentResults> PxRinsingStationArmAdjustmentStep(CancellationToken cancellationToken, bool moveArmIn)
        {
            try
            {
                // moveArmIn is forwarded as the only direction input. There is no tower parameter
                // for this arm.
                return await _connection.PxRinsingStationArmAdjustmentStep(cancellationToken, moveArmIn);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<bool> IsStopValveKfAvailable(CancellationToken cancellationToken)
        {
            try
            {
                // The bool is read from the connection on each call.
                return await _connection.IsStopValveKfAvailable(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<bool> IsSpr200PumpAvailable(CancellationToken cancellationToken, uint index)
        {
            try
            {
                // The index here is a uint, unlike the int indices of the pump, stirrer and
                // cover-up tests. It is forwarded without bounds checks.
                return await _connection.IsSpr200PumpAvailable(cancellationToken, index);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        /// <summary>
        /// The direction defaults to 0. Speed is nullable and is passed on as given.
        /// </summary>
        public async Task<bool> StartPumpWithDirection(CancellationToken cancellationToken, EInMotionPump pump, uint? speed, uint direction = 0)
        {
            try
            {
                // For example, a call that passes only pump and speed sends direction 0, and a
                // null speed goes to the connection as null.
                return await _connection.StartPumpWithDirection(cancellationToken, pump, speed, direction);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<bool> IsHeatingTubeKfAvailable(CancellationToken cancellationToken)
        {
            try
            {
                // This is a fresh availability query with each call, and the result is not stored.
                return await _connection.IsHeatingTubeKfAvailable(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<bool> IsAirPumpKfAvailable(CancellationToken cancellationToken)
        {
            try
            {
                // The air pump availability is not checked by StartKfAirPump. Callers query it
                // separately.
                return await _connection.IsAirPumpKfAvailable(cancellationToken);
            }
            catch (Exception)
            {

                throw new CommandFailedException();
            }

        }
        public async Task<InMotionError> StartKfAirPump(CancellationToken cancellationToken)
        {
            try
            {
                // Start and stop for the KF air pump are separate calls. This class does not track
                // whether the pump is running.
                return await _connection.StartKfAirPump(cancellationToken);
            }
            catch (Exception)
            {

                throw new CommandFailedException();
            }

        }
        public async Task<bool> IsCoverUpPresent(CancellationToken cancellationToken, EInMotionCoverUp coverup)
        {
            try
            {
                // The cover-up enum is passed through, and the bool result is returned as is.
                return await _connection.IsCoverUpPresent(cancellationToken, coverup);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<bool> IsDataReaderPresent(CancellationToken cancellationToken, EInMotionDataOptionReader optionReader)
        {
            try
            {
                // The reader enum is the same type used by the barcode and RfId reader tests
                // further down.
                return await _connection.IsDataReaderPresent(cancellationToken, optionReader);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> StopKfAirPump(CancellationToken cancellationToken)
        {
            try
            {
                // The stop is a single forwarded call. It runs regardless of whether a start was
                // issued through this class.
                return await _connection.StopKfAirPump(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }
        public async Task<bool> StopPump(CancellationToken cancellationToken, EInMotionPump pump)
        {
            try
            {
                // This returns a bool, unlike StopKfAirPump, which returns an InMotionError.
                return await _connection.StopPump(cancellationToken, pump);
            }
            catch (Exception)
            {

                throw new CommandFailedException();
            }

        }
        public async Task<InMotionError> StartKfOvenFan(CancellationToken cancellationToken)
        {
            try
            {
                // The KF oven fan start and stop form a pair. Each is a single call, and no
                // running state is kept.
                return await _connection.StartKfOvenFan(cancellationToken);
            }
            catch (Exception)
            {

                throw new CommandFailedException();
            }

        }

        public async Task<InMotionError> StopKfOvenFan(CancellationToken cancellationToken)
        {
            try
            {
                // The stop is forwarded on its own, and its InMotionError is the only report.
                return await _connection.StopKfOvenFan(cancellationToken);
            }
            catch (Exception)
            {

                throw new CommandFailedException();
            }

        }
        public async Task<InMotionError> StartKfHeatingTube(CancellationToken cancellationToken)
        {
            try
            {
                // The KF heating tube start goes directly to the connection.
                // IsHeatingTubeKfAvailable is not consulted.
                return await _connection.StartKfHeatingTube(cancellationToken);
            }
            catch (Exception)
            {

                throw new CommandFailedException();
            }

        }
        public async Task<InMotionError> StopKfHeatingTube(CancellationToken cancellationToken)
        {
            try
            {
                // This is the counterpart to StartKfHeatingTube and is forwarded in the same way.
                return await _connection.StopKfHeatingTube(cancellationToken);
            }
            catch (Exception)
            {

                throw new CommandFailedException();
            }

        }
        public async Task<InMotionError> StartKfStopValve(CancellationToken cancellationToken)
        {
            try
            {
                // This starts the KF stop valve. It is independent of IsStopValveKfAvailable.
                return await _connection.StartKfStopValve(cancellationToken);
            }
            catch (Exception)
            {

                throw new CommandFailedException();
            }

        }
        public async Task<InMotionError> StopKfStopValve(CancellationToken cancellationToken)
        {
            try
            {
                // This closes the pair with StartKfStopValve, as a plain forward.
                return await _connection.StopKfStopValve(cancellationToken);
            }
            catch (Exception)
            {

                throw new CommandFailedException();
            }

        }

        public async Task<InMotionError> GetLastError(CancellationToken cancellationToken)
        {
            try
            {
                // When the connection throws here, the device's last error cannot be read through
                // this path. The caller receives only the bare exception.
                return await _connection.GetLastError(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        public async Task<uint> GetPumpCounterAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The pump counter is a uint read on each call.
                return await _connection.GetPumpCounterAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        public async Task<uint> GetStirrerCounterAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The stirrer counter is read in the same way as the pump counter.
                return await _connection.GetStirrerCounterAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<bool> IsNormalPumpPresentAsync(CancellationToken cancellationToken, EInMotionPump pump)
        {
            try
            {
                // The pump enum is forwarded as given, and the presence flag is not cached.
                return await _connection.IsNormalPumpPresentAsync(cancellationToken, pump);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<bool> StartStirrerAsync(CancellationToken cancellationToken, EInMotionStirrer stirrer, uint? speed)
        {
            try
            {
                // A null speed is passed on as null. The stirrer enum selects the target.
                return await _connection.StartStirrerAsync(cancellationToken, stirrer, speed);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<bool> StopStirrerAsync(CancellationToken cancellationToken, EInMotionStirrer stirrer)
        {
            try
            {
                // The stop takes only the stirrer selector and returns the connection's bool.
                return await _connection.StopStirrerAsync(cancellationToken, stirrer);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        public async Task<bool> IsStirrerPresentAsync(CancellationToken cancellationToken, EInMotionStirrer stirrer)
        {
            try
            {
                // Presence is queried on each call. StartStirrerAsync does not use this check
                // itself.
                return await _connection.IsStirrerPresentAsync(cancellationToken, stirrer);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<InMotionDataOptionResults> RunBarcodeReaderTestAsync(CancellationToken cancellationToken, EInMotionDataOptionReader dataOptionReader)
        {
            try
            {
                // The barcode and RfId tests share the reader enum and result type but call
                // separate connection members.
                return await _connection.RunBarcodeReaderTestAsync(cancellationToken, dataOptionReader);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionDataOptionResults> RunRfIdReaderTestAsync(CancellationToken cancellationToken, EInMotionDataOptionReader dataOptionReader)
        {
            try
            {
                // This has the same shape as RunBarcodeReaderTestAsync, through the RfId member.
                return await _connection.RunRfIdReaderTestAsync(cancellationToken, dataOptionReader);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }
        public async Task<EModernTimes_DeviceType> DetectDeviceType(CancellationToken cancellationToken)
        {
            try
            {
                // The detected device type is returned as the enum the connection gives. It is not
                // compared with anything set earlier.
                return await _connection.DetectDeviceType(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<EModernTimes_RackType> DetectRackType(CancellationToken cancellationToken)
        {
            try
            {
                // Detection goes through DetectRackType, separate from GetRackType above, though
                // both return the same enum type.
                return await _connection.DetectRackType(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> SetRackType(CancellationToken cancellationToken, EModernTimes_RackType rackType)
        {
            try
            {
                // Unlike SetDeviceType, this does no wait or reconnect, so _connection is the same
                // object after the call.
                return await _connection.SetRackType(cancellationToken, rackType);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        /// <summary>
        /// This sets the device type and, only when that succeeds, drops and rebuilds the
        /// connection. The call takes at least 5000 ms on success.
        /// </summary>
        public async Task<InMotionError> SetDeviceType(CancellationToken cancellationToken, EModernTimes_DeviceType deviceType)
        {
            try
            {
                // This call uses the current _connection. After the reconnect below, later calls
                // use whatever object the core then holds.
                var error = await _connection.SetDeviceType(cancellationToken, deviceType);
                // A non-zero error code returns at once, without the wait or the reconnect, so the
                // current connection stays in use.
                if (error.errorCode != 0)
                {
                    // For example, an error code of 2 is returned here with no delay. A code of 0
                    // goes on to at least 5000 ms of waiting, plus a disconnect and a reconnect.
                    return error;
                }

                // The wait runs only after the device has accepted the new type (error code 0). A
                // cancel during the wait throws, and the catch below reports it as
                // CommandFailedException, so the reconnect is skipped.
                await Task.Delay(5000, cancellationToken);
                // Disconnect comes before reconnect, and both go through this class.
                // ReconnectAsync then re-reads the core's connection into _connection for the new
                // device type.
                await DisconnectAsync(cancellationToken);
                // If the core's new connection is not an InMotionServiceUsbConnection,
                // UpdateConnection inside ReconnectAsync throws and the catch below handles it. By
                // then the device has already accepted the new type.
                await ReconnectAsync(cancellationToken);

                // This returns the SetDeviceType result from before the reconnect. By this point
                // its error code is 0.
                return error;

            }
            catch (Exception)
            {
                // A failure in the wait, disconnect or reconnect, after the device accepted the
                // type, raises the same exception as a failed SetDeviceType call. The caller
                // cannot tell from it whether the type was changed.
                throw new CommandFailedException();
            }

        }

        /// <summary>
        /// This calls GetBeakerHeightInMMAsync, a separate connection member from
        /// GetBeakerHeightInMmAsync.
        /// </summary>
        public async Task<uint> GetBeakerHeightInMMAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.GetBeakerHeightInMMAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<InMotionError> ZAdjustmentMoveToBeaker(CancellationToken cancellationToken, uint? beakerPosition)
        {
            try
            {
                // A null beakerPosition is forwarded as null, like the nullable height in
                // StartZAdjustment.
                return await _connection.ZAdjustmentMoveToBeaker(cancellationToken, beakerPosition);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<Tuple<InMotionError, float>> GetActOvenTemperature(CancellationToken cancellationToken)
        {
            try
            {
                // The Tuple pairs an InMotionError as Item1 with the temperature as Item2. This
                // layer returns it as received and does not look at Item1.
                return await _connection.GetActOvenTemperature(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<Tuple<InMotionError, float>> GetActGasFlowRate(CancellationToken cancellationToken)
        {
            try
            {
                // This has the same Tuple shape as GetActOvenTemperature: the error in Item1, the
                // float reading in Item2.
                return await _connection.GetActGasFlowRate(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<InMotionError> SetTargetTemperatureAndSlope(CancellationToken cancellationToken, float? temperature)
        {
            try
            {
                // The nullable temperature is forwarded unchanged, so null reaches the connection
                // as null.
                return await _connection.SetTargetTemperatureAndSlope(cancellationToken, temperature);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> SetGasFlowRate(CancellationToken cancellationToken, float? gasFlowRate)
        {
            try
            {
                // gasFlowRate is passed through as given, null included.
                return await _connection.SetGasFlowRate(cancellationToken, gasFlowRate);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> StopOven(CancellationToken cancellationToken)
        {
            try
            {
                // Stopping the oven is a single call. This class does not track whether it was
                // started.
                return await _connection.StopOven(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }
        public async Task<InMotionError> StartGasFlowAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // The gas flow adjustment start, part two, perform, save and stop calls are
                // separate forwards. No state links them here, so their order is the caller's.
                return await _connection.StartGasFlowAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// The token comes last here, unlike most methods in this class.
        /// </summary>
        public async Task<InMotionError> MoveTowerToPosition(EInMotionTowerPositionLARS TowerPosition, EInMotionTower tower, CancellationToken cancellationToken)
        {
            try
            {
                // Both enums go through in the same order the connection takes them, and the token
                // is last.
                return await _connection.MoveTowerToPosition(TowerPosition, tower, cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        public async Task<InMotionError> StartGasFlowAdjustmentPartTwo(CancellationToken cancellationToken)
        {
            try
            {
                // This is forwarded independently of StartGasFlowAdjustment. This class does not
                // require the first part to have run.
                return await _connection.StartGasFlowAdjustmentPartTwo(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        /// <summary>
        /// The step and the nullable value are forwarded unvalidated.
        /// </summary>
        public async Task<InMotionError> PerformGasFlowAdjustment(CancellationToken cancellationToken, int step, float? value)
        {
            try
            {
                return await _connection.PerformGasFlowAdjustment(cancellationToken, step, value);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        public async Task<InMotionError> SaveGasFlowAdjustment(CancellationToken cancellationToken)
        {
            try
            {
                // The save result is the device's InMotionError alone.
                return await _connection.SaveGasFlowAdjustment(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> StopGasFlow(CancellationToken cancellationToken)
        {
            try
            {
                // This stops the gas flow with one call, and it can be issued at any point in the
                // adjustment sequence.
                return await _connection.StopGasFlow(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionHWDetectionResults> HwDetectionCheck(CancellationToken cancellationToken)
        {
            try
            {
                // The hardware detection result object is returned without inspection.
                return await _connection.HwDetectionCheck(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        /// <summary>
        /// This calls OpenPxValve on the connection, a separate member from the OpenPXValve used by
        /// OpenPXValve above.
        /// </summary>
        public async Task<InMotionError> OpenPxValve(EInMotionPXValve pxValve, CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.OpenPxValve(pxValve, cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        /// <summary>
        /// This calls ClosePxValve on the connection, a separate member from ClosePXValve.
        /// </summary>
        public async Task<InMotionError> ClosePxValve(EInMotionPXValve pxValve, CancellationToken cancellationToken)
        {
            try
            {
                return await _connection.ClosePxValve(pxValve, cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        /// <summary>
        /// The file name is forwarded unchecked. A failure during the update is reported only as
        /// CommandFailedException.
        /// </summary>
        public async Task<InMotionError> UpdateFirmware(string fileName, CancellationToken cancellationToken)
        {
            try
            {
                // No reconnect follows the update, unlike SetDeviceType, so _connection remains
                // the same object afterwards.
                return await _connection.UpdateFirmware(fileName, cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<int> GetOperatingHours(CancellationToken cancellationToken)
        {
            try
            {
                // These usage counters come back as int, while the pump, stirrer and board
                // counters above are uint. Values are returned unconverted.
                return await _connection.GetOperatingHours(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<int> GetNrOfArmCycles(CancellationToken cancellationToken)
        {
            try
            {
                // The arm cycle count is read fresh from the connection on each call.
                return await _connection.GetNrOfArmCycles(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<int> GetNrOfLiftCycles(CancellationToken cancellationToken)
        {
            try
            {
                // The lift cycle count is read in the same way as the arm cycles.
                return await _connection.GetNrOfLiftCycles(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }

        }

        public async Task<int> GetNrOfRackMovements(CancellationToken cancellationToken)
        {
            try
            {
                // The rack movement count is a single forward, with no aggregation here.
                return await _connection.GetNrOfRackMovements(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> StartPxPump(EInMotionPXPump pxPump, uint? speed, CancellationToken cancellationToken)
        {
            try
            {
                // A null speed is forwarded as null. The PX pump enum comes first and the token
                // last.
                return await _connection.StartPxPump(pxPump, speed, cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> StopPxPump(EInMotionPXPump pxPump, CancellationToken cancellationToken)
        {
            try
            {
                // The stop takes only the PX pump selector. This class does not track whether that
                // pump was started.
                return await _connection.StopPxPump(pxPump, cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionPXFillPumpResults> StartPxStandardTest(CancellationToken cancellationToken)
        {
            try
            {
                // The standard PX test returns fill pump results, passed back as received.
                return await _connection.StartPxStandardTest(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionPXPressureLeakageResults> StartPxExtendedTest(CancellationToken cancellationToken)
        {
            try
            {
                // The extended PX test returns pressure and leakage results, also unchanged by
                // this layer.
                return await _connection.StartPxExtendedTest(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> ResetDeviceStats_PX(CancellationToken cancellationToken, EInMotionErrorSource eInMotionErrorSource)
        {
            try
            {
                // The error source enum is forwarded as given to select which PX statistics are
                // reset.
                return await _connection.ResetDeviceStats_PX(cancellationToken, eInMotionErrorSource);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }
        }

        public async Task<InMotionError> StopPxTest(CancellationToken cancellationToken)
        {
            try
            {
                // This is a separate call. Nothing here tracks whether a PX test is currently
                // running.
                return await _connection.StopPxTest(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }

        public async Task<InMotionPXSafetyCoverResults> StartPxSafetyCoverTest(CancellationToken cancellationToken)
        {
            try
            {
                // The safety cover test result object is returned as the connection gives it.
                return await _connection.StartPxSafetyCoverTest(cancellationToken);
            }
            catch (Exception)
            {
                throw new CommandFailedException();
            }


        }
    }
}
