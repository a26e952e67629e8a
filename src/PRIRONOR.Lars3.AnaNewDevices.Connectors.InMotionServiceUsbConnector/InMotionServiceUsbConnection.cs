/*
 * Serialises all traffic to one CInMotionService so that queries, self-tests, adjustment steps and
 * actuator commands never overlap on the device. Nearly every async method follows one pattern: it
 * waits on a one-slot SemaphoreSlim, makes one or a few synchronous service calls inside try, and
 * releases in finally. Two pieces of state are shared by all methods, the semaphore and the
 * _isClosed flag. CloseAsync sets the flag after calling disconnect under the lock, while
 * assigning false to IsOpen sets it and raises ConnectionFailed without disconnecting. Some
 * methods combine several service calls under one lock, such as the board, pump and stirrer
 * counts, the first gas flow adjustment, stopping the oven fan and hardware detection. StopPxTest
 * calls the service without the lock so it can act while a PX test holds it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.AnaNewDevices.Connectors.InMotionServiceUsbConnector
{
    /// <summary>
    /// Wraps one CInMotionService instance and funnels its calls through a single-slot semaphore,
    /// so at most one device call runs at a time. After Dispose the semaphore is null, and any
    /// later call that waits on it throws a NullReferenceException.
    /// </summary>
    public class InMotionServiceUsbConnection : IConnection
    {
        /// <summary>
        /// Assigned once in the constructor, which rejects null, and never replaced. Every wrapper
        /// method and CloseAsync call into this one instance, and GetInMotionService hands out the
        /// same reference.
        /// </summary>
        private readonly CInMotionService _inMotionService;
        /// <summary>
        /// Static, so one logger is shared by all connection instances. It is used only for
        /// exceptions that are swallowed: a failed disconnect in CloseAsync and a throwing
        /// ConnectionFailed subscriber.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        // currently used for performing no parallel function calls
        private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Starts false and only ever moves to true, through CloseAsync or by assigning false to
        /// IsOpen. The device wrappers never read it; only CloseAsync and IsOpen check it.
        /// </summary>
        private bool _isClosed;

        /// <summary>
        /// Disposes the semaphore without calling disconnect. Use CloseAsync to end the device
        /// session itself.
        /// </summary>
        public void Dispose()
        {
            // The null-conditional call lets Dispose run more than once without throwing.
            _semaphore?.Dispose();
            // Once the field is null, the IsOpen getter returns false and CloseAsync skips its
            // body, because both test for null before anything else.
            _semaphore = null;
        }

        /// <summary>
        /// Raised only from the IsOpen setter, on the first change from open to closed. CloseAsync
        /// ends the session without raising it.
        /// </summary>
        public event EventHandler ConnectionFailed;
        /// <summary>
        /// Set once in the constructor and never null afterwards, because a null argument throws
        /// before assignment.
        /// </summary>
        public DeviceIdentification DeviceIdentification { get; }

        public InMotionServiceUsbConnection(DeviceIdentification deviceIdentification,
            CInMotionService inMotionService)
        {
            // The identification is checked first, so when both arguments are null the exception
            // names deviceIdentification.
            if (deviceIdentification == null)
            {
                throw new ArgumentNullException(nameof(deviceIdentification));
            }

            if (inMotionService == null)
            {
                throw new ArgumentNullException(nameof(inMotionService));
            }

            // The constructor makes no call on the service. The only session-level call this class
            // makes is disconnect in CloseAsync.
            DeviceIdentification = deviceIdentification;
            _inMotionService = inMotionService;
        }

        /// <summary>
        /// Exposes the underlying service. Calls made directly on it bypass the semaphore and can
        /// overlap with the serialised calls.
        /// </summary>
        public CInMotionService GetInMotionService()
        {
            return _inMotionService;
        }

        /// <summary>
        /// Waits for any running call to finish before disconnecting, so the disconnect never
        /// overlaps another device call.
        /// </summary>
        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            // A second close finds the connection already closed and does nothing.
            if (_semaphore != null && !_isClosed)
            {
                // If the token is cancelled during this wait, WaitAsync throws before the try.
                // Disconnect is then not called and _isClosed stays false, so a later CloseAsync
                // can try again. When IsOpen was already set to false, _isClosed is true and the
                // whole body, including disconnect, is skipped.
                await _semaphore.WaitAsync(cancellationToken);
                try
                {
                    // Disconnect runs synchronously while the lock is held. Callers queued on
                    // WaitAsync resume only after the finally block releases, and they then run
                    // against a disconnected service.
                    _inMotionService.disconnect();
                }
                catch (Exception e)
                {
                    // A failing disconnect is logged and not rethrown, so CloseAsync completes
                    // normally and the connection is still marked closed in the finally block.
                    Logger.Error(e);
                }
                finally
                {
                    // The semaphore is released and kept, so every awaiting caller still gets its
                    // turn and can release it again. It is disposed in Dispose.
                    _isClosed = true;
                    // The null-conditional skips the release if Dispose has cleared the field
                    // while disconnect was running.
                    _semaphore?.Release();
                }
            }
        }

        /// <summary>
        /// When the semaphore is free, WaitAsync returns an already completed task. The whole
        /// method, including the blocking service call, then runs synchronously on the caller's
        /// thread before a task is handed back. The same holds for every wrapper below whose only
        /// await is the wait.
        /// </summary>
        public async Task<InMotionInstrumentInfo> GetInstrumentInfoAsync(CancellationToken cancellationToken)
        {
            // Acquiring and releasing the semaphore inside try/finally ensures an exception from
            // the device still frees the lock. Cancelling while waiting throws before the lock is
            // taken.
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // The service result is passed back unchanged. Any exception from
                // getInstrumentInfo is stored in the returned task, not thrown synchronously from
                // the call.
                return _inMotionService.getInstrumentInfo();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Runs diagnostics on its own. HwDetectionCheck also calls runDiagnostics, but together
        /// with detectDeviceType under a single lock.
        /// </summary>
        public async Task<InMotionDiagnosticsResults> GetInstrumentDiagnosticsResultsAsync(
            CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.runDiagnostics();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Reading production info takes the lock like the other queries, so it cannot interleave
        /// with a test or movement started through this class.
        /// </summary>
        public async Task<InMotionProductionInfo> GetProductionInfoAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getProductionInfo();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The date comes back as the service's string and is neither parsed nor validated here.
        /// </summary>
        public async Task<string> GetNextServiceDateAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getNextServiceDate();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Mirrors GetNextServiceDateAsync for the last service date. The string is returned
        /// exactly as the service produced it.
        /// </summary>
        public async Task<string> GetLastServiceDateAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getLastServiceDate();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The date string goes to the service unchanged, and success or failure is reported only
        /// through the returned InMotionError. The token comes first here, while some PX methods
        /// further down take it last.
        /// </summary>
        public async Task<InMotionError> SetLastServiceDateAsync(CancellationToken cancellationToken,
            string lastServiceDate)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.setLastServiceDate(lastServiceDate);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Counterpart of SetLastServiceDateAsync for the next service date. A null string is
        /// forwarded to the service as is.
        /// </summary>
        public async Task<InMotionError> SetNextServiceDateAsync(CancellationToken cancellationToken,
            string nextServiceDate)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.setNextServiceDate(nextServiceDate);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Makes the same setDeviceType call as SetDeviceType further down; the two differ only in
        /// name.
        /// </summary>
        public async Task<InMotionError> SetDeviceTypeAsync(CancellationToken cancellationToken,
            EModernTimes_DeviceType deviceType)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.setDeviceType(deviceType);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Makes the same getBeakerHeightInMM call as GetBeakerHeightInMMAsync further down,
        /// returning the unsigned height from the service.
        /// </summary>
        public async Task<uint> GetBeakerHeightInMmAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getBeakerHeightInMM();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The serial number is written as given, with no trimming or length check in this wrapper.
        /// </summary>
        public async Task<InMotionError> SetSerialNumberAsync(CancellationToken cancellationToken,
            string serialNumber)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.setSerialNumber(serialNumber);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Calls the same resetMechanics as ResetMechanics and StopKfOvenFan. All three hold the
        /// lock, so a reset never overlaps another wrapped call.
        /// </summary>
        public async Task<InMotionError> ResetMechanicsAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.resetMechanics();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Makes the same getRackType call as DetectRackType and returns only the enum.
        /// GetRackTypeAndInfo returns the fuller structure.
        /// </summary>
        public async Task<EModernTimes_RackType> GetRackType(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getRackType();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns type and info from one service call, so both come from the same read.
        /// </summary>
        public async Task<InMotionRackType> GetRackTypeAndInfo(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getRackTypeAndInfo();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The power supply check runs under the lock, and its result structure is returned
        /// unchanged.
        /// </summary>
        public async Task<InMotionPowerSupplyResults> CheckPowerSupply(
            CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.checkPowerSupply();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Reads the tolerances from the service. This class offers no way to change them.
        /// </summary>
        public async Task<InMotionTolerances> GetTolerances(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getTolerances();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The USB test runs over the same service instance the other calls use, and the lock keeps
        /// them out while it runs.
        /// </summary>
        public async Task<InMotionUsbResults> RunUsbTest(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.runUsbTest();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns the status test's InMotionError as is. Any interpretation of its errorCode is
        /// left to the caller.
        /// </summary>
        public async Task<InMotionError> RunStatusTest(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.runStatusTest();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Same service call as ResetMechanicsAsync, without the Async suffix.
        /// </summary>
        public async Task<InMotionError> ResetMechanics(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.resetMechanics();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The direction flag is forwarded unchanged to manOpRack.
        /// </summary>
        public async Task<InMotionError> ManOpRackAsync(CancellationToken cancellationToken, bool isCCW)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.manOpRack(isCCW);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Operates the tower selected by the enum. The selection is passed through without
        /// checking availability; IsTowerAvailable is a separate call.
        /// </summary>
        public async Task<InMotionError> ManOpTowerAsync(CancellationToken cancellationToken,
            EInMotionTower tower)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.manOpTower(tower);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Takes a tower enum to select which arm to operate, matching manOpArm's parameter.
        /// </summary>
        public async Task<InMotionError> ManOpArmAsync(CancellationToken cancellationToken,
            EInMotionTower tower)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.manOpArm(tower);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// This waits on the lock like any other call, so it cannot reach the device while another
        /// wrapped call, such as a running rack test, still holds the lock.
        /// </summary>
        public async Task<bool> StopRackDriveAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.stopRackDrive();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The tower test for the given tower runs while the lock is held, and its result object is
        /// returned unchanged.
        /// </summary>
        public async Task<InMotionTowerResults> RunTowerTestAsync(CancellationToken cancellationToken,
            EInMotionTower tower)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.runTowerTest(tower);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Arm test for the arm of the given tower, serialised like the tower test.
        /// </summary>
        public async Task<InMotionArmResults> RunArmTestAsync(CancellationToken cancellationToken,
            EInMotionTower tower)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.runArmTest(tower);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Calls runRackDriveTest. RunRackDetectionTestAsync is a separate check.
        /// </summary>
        public async Task<InMotionRackDriveResults> RunRackTestAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.runRackDriveTest();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Tower moves return a bool rather than an InMotionError, so the caller sees success or
        /// failure but no error code. GetLastError can be read afterwards under a new lock.
        /// </summary>
        public async Task<bool> MoveTowerUpAsync(CancellationToken cancellationToken, EInMotionTower tower)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.moveTowerUp(tower);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Counterpart of MoveTowerUpAsync, with the same bool result.
        /// </summary>
        public async Task<bool> MoveTowerDownAsync(CancellationToken cancellationToken, EInMotionTower tower)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.moveTowerDown(tower);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Calls checkRackDetection and returns its rack result structure.
        /// </summary>
        public async Task<InMotionRackResults> RunRackDetectionTestAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.checkRackDetection();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Beaker detection for one tower. The result is an InMotionError, not a results object
        /// like the rack check.
        /// </summary>
        public async Task<InMotionError> RunBeakerDetectionTestAsync(
            CancellationToken cancellationToken, EInMotionTower tower)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.checkBeakerDetection(tower);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The cancellation token is passed to the PX vial check, so cancelling can end the test
        /// while the lock is held.
        /// </summary>
        public async Task<InMotionPXVialDetectionResults> RunPxVialDetectionTestAsync(
            CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // This is awaited inside the try block so the semaphore stays held until the
                // asynchronous test finishes, not just until it starts.
                return await _inMotionService.startPXVialDetectionCheck(cancellationToken);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionError> RunSmartSensorDetectionTestAsync(CancellationToken cancellationToken,
            EInMotionTower tower)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // A fixed timeout of 20000 is passed to the smart sensor check. Its unit is set by
                // the service.
                uint timeout = 20000;
                return _inMotionService.checkSmartSensor(tower, timeout);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Runs a single pump test selected by the int index. The pump test mode is not a parameter
        /// of this method.
        /// </summary>
        public async Task<InMotionPumpResults> RunPumpTestAsync(CancellationToken cancellationToken, int index)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // The test mode is fixed to speed test with gripper. The int index is cast
                // straight to the pump enum and is not checked for range.
                return _inMotionService.pumpTestSingle(EInMotionPumpTestMode.EInMotionPumpTestModeSpeedTestNGripper, (EInMotionPump) index);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Runs a single stirrer test. The stirrer is chosen only through the int index.
        /// </summary>
        public async Task<InMotionStirrerResults> RunStirrerTestAsync(CancellationToken cancellationToken, int index)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // The index is cast straight to the stirrer enum without a range check.
                return _inMotionService.stirrerTestSingle((EInMotionStirrer)index);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Runs the cover-up test for the cover-up selected by index.
        /// </summary>
        public async Task<InMotionCoverUpResults> RunCoverUpTestAsync(CancellationToken cancellationToken, int index)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // The index is cast straight to the cover-up enum without a range check.
                return _inMotionService.runCoverUpTest((EInMotionCoverUp)index);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns 0, 1 or 2: the number of option slots, 0 and 1, that hold a function board.
        /// </summary>
        public async Task<uint> GetFunctionBoardCounterAsync(CancellationToken cancellationToken)
        {
            // Example: slot 0 holds a function board and slot 1 a parallel option board. This
            // method returns 1, and GetDataBoardCounterAsync also returns 1.
            var boardCounter = (uint) 0;
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // Both slots are read inside one lock, so no other wrapped call runs between the
                // two reads.
                if (_inMotionService.getOptionBoardSlot0() ==
                    EModernTimes_BoardInSlot.eModernTimes_FunctionOptionBoard)
                {
                    boardCounter++;
                }

                if (_inMotionService.getOptionBoardSlot1() ==
                    EModernTimes_BoardInSlot.eModernTimes_FunctionOptionBoard)
                {
                    boardCounter++;
                }
            }
            finally
            {
                _semaphore.Release();
            }

            return boardCounter;
        }

        public async Task<bool> HasFunctionBoard1Async(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // Function board 1 is slot 0, so the public numbering is one higher than the slot
                // index.
                return _inMotionService.getOptionBoardSlot0() ==
                       EModernTimes_BoardInSlot.eModernTimes_FunctionOptionBoard;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> HasFunctionBoard2Async(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // Function board 2 maps to slot 1.
                return _inMotionService.getOptionBoardSlot1() ==
                       EModernTimes_BoardInSlot.eModernTimes_FunctionOptionBoard;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> HasKfFunctionBoardAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // KF detection comes from a dedicated service query, not from the slot reads used
                // by the board counters.
                return _inMotionService.isKFTypeDetected();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> HasPxFunctionBoardAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // PX detection likewise uses its own service query.
                return _inMotionService.isPXTypeDetected();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns the service's availability flag for the rack drive.
        /// </summary>
        public async Task<bool> IsRackDriveAvailable(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.isRackDriveAvailable();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns 0, 1 or 2: the number of option slots that report a parallel option board.
        /// </summary>
        public async Task<uint> GetDataBoardCounterAsync(CancellationToken cancellationToken)
        {
            // Counts the same two slots as GetFunctionBoardCounterAsync but compares them with the
            // parallel option value. A slot therefore adds to at most one of the two counts.
            var boardCounter = (uint) 0;
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                if (_inMotionService.getOptionBoardSlot0() ==
                    EModernTimes_BoardInSlot.EModernTimesBoardInSlotParallelOption)
                {
                    boardCounter++;
                }

                if (_inMotionService.getOptionBoardSlot1() ==
                    EModernTimes_BoardInSlot.EModernTimesBoardInSlotParallelOption)
                {
                    boardCounter++;
                }
            }
            finally
            {
                _semaphore.Release();
            }

            return boardCounter;
        }

        /// <summary>
        /// Counts pumps 1 to 6 that are present and not of the PeristalticConstSpeed_DC1 channel
        /// type. For example, if pumps 1, 2 and 3 are present and the accessory at index 1 is DC1,
        /// the result is 2.
        /// </summary>
        public async Task<uint> GetPumpCounterAsync(CancellationToken cancellationToken)
        {
            var pumpCounter = (uint) 0;
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                var pumps = new[]
                    {EInMotionPump.EInMotionPump1, EInMotionPump.EInMotionPump2, EInMotionPump.EInMotionPump3, EInMotionPump.EInMotionPump4, EInMotionPump.EInMotionPump5, EInMotionPump.EInMotionPump6};
                // The accessory index is zero-based and moves in step with the pump array, so pump
                // 1 maps to index 0. It increases for absent pumps as well, so the index stays
                // aligned.
                var counter = 0;
                // Example: pumps 1 and 4 are present. Counter is 0 for pump 1 and 3 for pump 4, so
                // accessories 0 and 3 are queried, and the result is 2 when neither is DC1.
                foreach (var pump in pumps)
                {
                    if (_inMotionService.isPumpPresent(pump))
                    {
                        // Accessory info is fetched only for present pumps. An absent pump costs a
                        // single isPumpPresent call.
                        var accessoryInfo = _inMotionService.getAccessoryInfo((uint)counter);
                        if (accessoryInfo.type !=
                            EModernTimes_ChannelType.EModernTimesChannelType_PeristalticConstSpeed_DC1)
                        {
                            pumpCounter++;
                        }
                    }
                    counter++;
                }
            }
            finally
            {
                _semaphore.Release();
            }

            return pumpCounter;
        }

        /// <summary>
        /// Counts as a normal pump only if the pump is present and its accessory is neither DC1 nor
        /// StopValveAC1. Any exception is reported as not present.
        /// </summary>
        public async Task<bool> IsNormalPumpPresentAsync(CancellationToken cancellationToken, EInMotionPump pump)
        {
            // The catch sits inside the try after the wait. A cancelled wait therefore throws
            // instead of returning false.
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                if (_inMotionService.isPumpPresent(pump))
                {
                    // The enum value minus one is used as the accessory index. This assumes the
                    // pump enum values start at 1.
                    var accessoryInfo = _inMotionService.getAccessoryInfo((uint) pump - 1);
                    // The index differs from GetPumpCounterAsync, which keeps its own zero-based
                    // counter. Here it comes from the enum value, and the two agree only when the
                    // pump enum values run 1 to 6 in order.
                    if (accessoryInfo.type !=
                        EModernTimes_ChannelType.EModernTimesChannelType_PeristalticConstSpeed_DC1 && accessoryInfo.type != EModernTimes_ChannelType.EModernTimesChannelType_StopValveAC1)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Checks stirrers 1 to 6 and counts those present. This takes at least 600 ms because of
        /// the delay before each query.
        /// </summary>
        public async Task<uint> GetStirrerCounterAsync(CancellationToken cancellationToken)
        {
            // Example: stirrers 2 and 5 are present. The method makes six presence queries with
            // six 100 ms waits and returns 2.
            var stirrerCounter = (uint) 0;
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                var stirrers = new[]
                    {EInMotionStirrer.EInMotionStirrer1, EInMotionStirrer.EInMotionStirrer2, EInMotionStirrer.EInMotionStirrer3, EInMotionStirrer.EInMotionStirrer4, EInMotionStirrer.EInMotionStirrer5, EInMotionStirrer.EInMotionStirrer6};
                foreach (var stirrer in stirrers)
                {
                    // The semaphore stays held during each delay, so other calls wait for the
                    // whole count. Cancelling during a delay throws and releases the semaphore in
                    // the finally block.
                    await Task.Delay(100, cancellationToken);
                    if (_inMotionService.isStirrerPresent(stirrer))
                    {
                        stirrerCounter++;
                    }
                }
            }
            finally
            {
                _semaphore.Release();
            }

            return stirrerCounter;
        }

        public async Task<bool> IsStirrerPresentAsync(CancellationToken cancellationToken, EInMotionStirrer stirrer)
        {
            // Unlike GetStirrerCounterAsync, this makes one presence query with no delay.
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                var result = _inMotionService.isStirrerPresent(stirrer);
                // Any exception from the presence query is turned into false.
                return result;
            }
            catch
            {
                // Only the service call is covered. A cancelled wait throws before the try and is
                // not turned into false.
                return false;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The tower enum is forwarded unchanged, and the availability flag comes straight from the
        /// service.
        /// </summary>
        public async Task<bool> IsTowerAvailable(CancellationToken cancellationToken, EInMotionTower eInMotionTower)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.isTowerAvailable(eInMotionTower);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Arm availability is asked per tower, using the same enum as the tower methods.
        /// </summary>
        public async Task<bool> IsArmAvailable(CancellationToken cancellationToken, EInMotionTower eInMotionTower)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.isArmAvailable(eInMotionTower);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> BeepAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // Only tower 1 beeps. The method returns true whatever the device does, unless an
                // exception is thrown.
                _inMotionService.beep(EInMotionTower.eInMotionTower_TowerA);
                return true;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The start, save and reset steps of the XY adjustment are separate wrappers, each taking
        /// the lock anew. Another call can therefore run between starting and saving the
        /// adjustment.
        /// </summary>
        public async Task<InMotionError> StartXyAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.startXYAdjustmentFromLARS();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The beaker height is nullable so a missing value can be answered without calling the
        /// device.
        /// </summary>
        public async Task<InMotionError> StartZAdjustment(CancellationToken cancellationToken,
            uint? beakerHeight)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                if (beakerHeight.HasValue)
                {
                    return _inMotionService.startZAdjustmentFromLARS(beakerHeight.Value);
                }
                // A missing beaker height returns errorCode 1 without touching the device. The
                // other methods with nullable arguments below do the same.
                return new InMotionError {errorCode = 1};
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Saves the XY adjustment started by StartXyAdjustment. The order of calls is left to the
        /// caller.
        /// </summary>
        public async Task<InMotionError> SaveXyAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.saveXYAdjustmentFromLARS();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionError> SaveZAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.saveZAdjustmentFromLARS();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Each call performs one arm step in the direction given by moveArmIn and returns that
        /// step's motor result. Repeated steps each queue for the lock separately.
        /// </summary>
        public async Task<FinalInspectionMotorAdjustmentResults> ArmAdjustmentStep(CancellationToken cancellationToken,
            EInMotionTower inMotionTower, bool moveArmIn)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.armAdjustmentStep(inMotionTower, moveArmIn);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// One rack step per call, with the direction forwarded unchanged.
        /// </summary>
        public async Task<FinalInspectionMotorAdjustmentResults> RackAdjustmentStep(CancellationToken cancellationToken,
            bool rotateCCW)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.rackAdjustmentStep(rotateCCW);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Checks the opposite beaker position and returns the InMotionError from the service.
        /// </summary>
        public async Task<InMotionError> CheckOppositeBeakerPosition(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.checkOppositeBeakerPosition();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionError> CheckLastBeakerPosition(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // Always passes false to the last beaker position check.
                return _inMotionService.checkLastBeakerPosition(false);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Resets only the XY adjustment. Z and rotation have their own reset wrappers.
        /// </summary>
        public async Task<InMotionError> ResetXyAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.resetXYAdjustment();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionError> ResetZAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.resetZAdjustment();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Calls resetRotationAdj, which serves the non-PX rotation adjustment here.
        /// </summary>
        public async Task<InMotionError> ResetRotationAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.resetRotationAdj();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Non-PX rotation step. PxRotationAdjustmentStep calls rotationAdjustmentStepPX instead,
        /// and the caller picks the one that matches the device.
        /// </summary>
        public async Task<FinalInspectionMotorAdjustmentResults> RotationAdjustmentStep(CancellationToken cancellationToken,
            bool moveUp)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.rotationAdjustmentStep(moveUp);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<FinalInspectionMotorAdjustmentResults> PxRotationAdjustmentStep(CancellationToken cancellationToken,
            bool moveUp)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.rotationAdjustmentStepPX(moveUp);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Starts the non-PX rotation adjustment. The PX variant has its own start and save
        /// wrappers.
        /// </summary>
        public async Task<InMotionError> StartRotationAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.startRotationAdjustmentFromLARS();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionError> StartPxRotationAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.startRotationAdjustmentPX();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionError> SaveRotationAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.saveRotationAdjustmentFromLARS();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Unlike SaveRotationAdjustment, the PX save returns an InMotionPXRotationAdjRes instead
        /// of an InMotionError.
        /// </summary>
        public async Task<InMotionPXRotationAdjRes> SavePxRotationAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.saveRotationAdjPX();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionError> CheckRotationAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.checkRotationAdjustment();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Starts the PX rinsing station adjustment. Stepping, saving and resetting are separate
        /// locked calls.
        /// </summary>
        public async Task<InMotionError> StartPxRinsingStationAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.startRinsingStationAdj();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The save returns an InMotionRinsingStationAdjRes rather than an InMotionError.
        /// </summary>
        public async Task<InMotionRinsingStationAdjRes> SavePxRinsingStationAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.saveRinsingStationAdj();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionError> ResetPxRinsingStationAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.resetRinsingStationAdj();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// One arm step at the rinsing station per call, with moveArmIn forwarded unchanged.
        /// </summary>
        public async Task<FinalInspectionMotorAdjustmentResults> PxRinsingStationArmAdjustmentStep(CancellationToken cancellationToken,
            bool moveArmIn)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.rinsingStationAdjustmentStep(moveArmIn);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The dictionary reference comes straight from the service. The wrapper neither copies it
        /// nor adds entries for missing valves.
        /// </summary>
        public async Task<Dictionary<EInMotionPXValve, bool>> GetPxAllValveStates(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getPXValveState();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Reads the PX statistics. ResetDeviceStats_PX resets them per error source.
        /// </summary>
        public async Task<InMotionPXStats> GetPxStatistics(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getDeviceStats_PX();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Makes the same service call as OpenPxValve further down. Both take the valve first and
        /// the token last.
        /// </summary>
        public async Task<InMotionError> OpenPXValve(EInMotionPXValve pxValve, CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.openPXValve(pxValve);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Makes the same service call as ClosePxValve further down.
        /// </summary>
        public async Task<InMotionError> ClosePXValve(EInMotionPXValve pxValve, CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.closePXValve(pxValve);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// True when a StopValveAC1 accessory is found at index 0 or 1. The second query runs only
        /// when the first returns false.
        /// </summary>
        public async Task<bool> IsStopValveKfAvailable(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.isAccessoryPresent(EModernTimes_ChannelType.EModernTimesChannelType_StopValveAC1,0) ||
                _inMotionService.isAccessoryPresent(EModernTimes_ChannelType.EModernTimesChannelType_StopValveAC1, 1);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> IsSpr200PumpAvailable(CancellationToken cancellationToken, uint index)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // The index is forwarded unchanged, so the caller chooses the accessory position.
                // The KF checks, by contrast, test positions 0 and 1 themselves.
                return _inMotionService.isAccessoryPresent(EModernTimes_ChannelType.EModernTimesChannelType_PeristalticConstSpeed_SPR200, index);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// True when a HeatingTubeDC1 accessory is found at index 0 or 1.
        /// </summary>
        public async Task<bool> IsHeatingTubeKfAvailable(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // Because || short-circuits, the query for index 1 runs only when index 0 has no
                // heating tube.
                return _inMotionService.isAccessoryPresent(EModernTimes_ChannelType.EModernTimesChannelType_HeatingTubeDC1, 0) ||
                _inMotionService.isAccessoryPresent(EModernTimes_ChannelType.EModernTimesChannelType_HeatingTubeDC1, 1);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// An air pump is recognised as a PeristalticConstSpeed_DC1 accessory at index 0 or 1. This
        /// is the same type that the pump counts above leave out.
        /// </summary>
        public async Task<bool> IsAirPumpKfAvailable(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.isAccessoryPresent(EModernTimes_ChannelType.EModernTimesChannelType_PeristalticConstSpeed_DC1, 0) ||
                _inMotionService.isAccessoryPresent(EModernTimes_ChannelType.EModernTimesChannelType_PeristalticConstSpeed_DC1, 1);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Presence of one cover-up, chosen by enum, as reported by the service.
        /// </summary>
        public async Task<bool> IsCoverUpPresent(CancellationToken cancellationToken, EInMotionCoverUp coverup)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.isCoverUpPresent(coverup);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Presence of one data option reader. The barcode and RFID tests below take the same enum.
        /// </summary>
        public async Task<bool> IsDataReaderPresent(CancellationToken cancellationToken, EInMotionDataOptionReader optionReader)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.isDataReaderPresent(optionReader);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The temperature comes back through a ref parameter. It is paired with the call's error,
        /// and the value stays 0 if the service does not write it.
        /// </summary>
        public async Task<Tuple<InMotionError, float>> GetActOvenTemperature(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                float res = 0;
                // Arguments are evaluated left to right, so getCurrentTemperature runs and writes
                // res before res is read for the tuple's second item.
                return new Tuple<InMotionError, float>(_inMotionService.getCurrentTemperature(ref res), res);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns the device error together with the flow rate, which is written through a ref
        /// parameter and starts at 0.
        /// </summary>
        public async Task<Tuple<InMotionError, float>> GetActGasFlowRate(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                float res = 0;
                // Same order as the temperature read: the service call fills res before the tuple
                // is built.
                return new Tuple<InMotionError, float>(_inMotionService.getGasFlowRate(ref res), res);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Starts the KF air pump without checking IsAirPumpKfAvailable first. That check is a
        /// separate call.
        /// </summary>
        public async Task<InMotionError> StartKfAirPump(CancellationToken cancellationToken)
        {
                await _semaphore.WaitAsync(cancellationToken);
                try
                {
                    return _inMotionService.startAirPump();
                }
                finally
                {
                    _semaphore.Release();
                }
        }

        /// <summary>
        /// Stops the KF air pump. Stopping the oven fan is a different wrapper, which also resets
        /// the mechanics.
        /// </summary>
        public async Task<InMotionError> StopKfAirPump(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.stopAirPump();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Starting the fan is a single call. Only the stop path adds a mechanics reset.
        /// </summary>
        public async Task<InMotionError> StartKfOvenFan(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.startOvenFan();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Also resets the mechanics after the fan stops. The result of stopOvenFan is discarded,
        /// so only the reset result reaches the caller.
        /// </summary>
        public async Task<InMotionError> StopKfOvenFan(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // If stopOvenFan throws, resetMechanics is skipped and the exception reaches the
                // caller after the finally block releases the lock.
                _inMotionService.stopOvenFan();
                // when using MM stop at FE2 then the MM doesn`t check M4 with direction cw after not reaching pos2(COVERUP_DOWN_POS)
                return _inMotionService.resetMechanics();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Starts the KF heating tube. Its presence is checked separately by
        /// IsHeatingTubeKfAvailable.
        /// </summary>
        public async Task<InMotionError> StartKfHeatingTube(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.startHeatingTube();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionError> StopKfHeatingTube(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.stopHeatingTube();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Start opens the stop valve here, and StopKfStopValve closes it.
        /// </summary>
        public async Task<InMotionError> StartKfStopValve(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.openStopValve();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Closes the KF stop valve through closeStopValve.
        /// </summary>
        public async Task<InMotionError> StopKfStopValve(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.closeStopValve();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The lock is released after every call, so another wrapped call can run between a failing
        /// call and this read and change what the service reports.
        /// </summary>
        public async Task<InMotionError> GetLastError(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getLastError();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Always stops the pump first. A null or zero speed therefore works as a plain stop and
        /// returns true.
        /// </summary>
        public async Task<bool> StartPumpWithDirection(CancellationToken cancellationToken, EInMotionPump pump, uint? speed,
            uint direction)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // Example: speed 500 stops the pump, then starts it with the given direction and
                // returns startPumpWithDirection's bool. The bool from stopPump is ignored on
                // every path.
                _inMotionService.stopPump(pump);
                if (speed != null && speed > 0)
                {
                    // speed.Value is safe to read here because the condition above has already
                    // excluded null.
                    return _inMotionService.startPumpWithDirection(pump, speed.Value, direction);
                }

                return true;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Unlike StartPumpWithDirection, a nonzero speed starts the stirrer without stopping it
        /// first.
        /// </summary>
        public async Task<bool> StartStirrerAsync(CancellationToken cancellationToken, EInMotionStirrer stirrer, uint? speed)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // A nullable compared with 0 is false when null, so a null speed skips this
                // branch. It then returns false on the next line without starting anything.
                if (speed == 0)
                {
                    // Example: speed 0 returns stopStirrer's bool, and speed 300 returns
                    // startStirrer's bool.
                    return _inMotionService.stopStirrer(stirrer);
                }

                // Short-circuiting means a null speed returns false without calling the device.
                return speed != null && _inMotionService.startStirrer(stirrer, speed.Value);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Same call as the speed-0 path of StartStirrerAsync.
        /// </summary>
        public async Task<bool> StopStirrerAsync(CancellationToken cancellationToken, EInMotionStirrer stirrer)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.stopStirrer(stirrer);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns stopPump's bool. StartPumpWithDirection also calls stopPump but ignores the
        /// result.
        /// </summary>
        public async Task<bool> StopPump(CancellationToken cancellationToken, EInMotionPump pump)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.stopPump(pump);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Barcode test for the selected data option reader, returned unchanged.
        /// </summary>
        public async Task<InMotionDataOptionResults> RunBarcodeReaderTestAsync(CancellationToken cancellationToken,
            EInMotionDataOptionReader dataOptionReader)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.runBarcodeTest(dataOptionReader);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// RFID counterpart of the barcode test, using the same reader enum and result type.
        /// </summary>
        public async Task<InMotionDataOptionResults> RunRfIdReaderTestAsync(CancellationToken cancellationToken,
            EInMotionDataOptionReader dataOptionReader)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.runRfidTest(dataOptionReader);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Asks the device to detect its type. HwDetectionCheck feeds the same call into its check.
        /// </summary>
        public async Task<EModernTimes_DeviceType> DetectDeviceType(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.detectDeviceType();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Calls getRackType, the same as GetRackType.
        /// </summary>
        public async Task<EModernTimes_RackType> DetectRackType(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getRackType();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionError> SetRackType(CancellationToken cancellationToken, EModernTimes_RackType rackType)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // Passes true as the second argument of setRackType each time.
                return _inMotionService.setRackType(rackType, true);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Same service call as SetDeviceTypeAsync, with the token first in both.
        /// </summary>
        public async Task<InMotionError> SetDeviceType(CancellationToken cancellationToken, EModernTimes_DeviceType deviceType)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.setDeviceType(deviceType);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Same service call as GetBeakerHeightInMmAsync.
        /// </summary>
        public async Task<uint> GetBeakerHeightInMMAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getBeakerHeightInMM();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Moves to the given beaker position for the Z adjustment. A null position skips the
        /// device call.
        /// </summary>
        public async Task<InMotionError> ZAdjustmentMoveToBeaker(CancellationToken cancellationToken,
            uint? beakerPosition)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // A null beaker position returns errorCode 1 and the device is not moved.
                if (beakerPosition != null)
                {
                    return _inMotionService.zAdjustmentMoveToBeaker(beakerPosition.Value);
                }
                return new InMotionError {errorCode = 1};
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The slope is always sent as 0.
        /// </summary>
        public async Task<InMotionError> SetTargetTemperatureAndSlope(CancellationToken cancellationToken,
            float? temperature)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                if (temperature.HasValue)
                {
                    return _inMotionService.setTargetTemperatureAndSlope(temperature.Value, 0);
                }
                return new InMotionError {errorCode = 1};
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Sends only stopOven. Gas flow is stopped by the separate StopGasFlow.
        /// </summary>
        public async Task<InMotionError> StopOven(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.stopOven();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Stops the gas flow through a single call and does not touch the oven.
        /// </summary>
        public async Task<InMotionError> StopGasFlow(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.stopGasFlow();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionError> SetGasFlowRate(CancellationToken cancellationToken, float? gasFlowRate)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // A null flow rate returns errorCode 1 and nothing is sent to the device.
                if (gasFlowRate.HasValue)
                {
                    return _inMotionService.setGasFlowRate(gasFlowRate.Value);
                }
                return new InMotionError {errorCode = 1};
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Adjustment step 0 has to succeed before step 1 is sent. The first nonzero error code is
        /// returned and the later step is skipped.
        /// </summary>
        public async Task<InMotionError> StartGasFlowAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // An errorCode greater than 0 is treated as failure here.
                var res = _inMotionService.startGasFlowAdjustment(0);
                // Example: errorCode 0 from step 0 lets step 1 run, and step 1's result is
                // returned. errorCode 3 from step 0 is returned as is, and step 1 is never sent.
                if (res.errorCode > 0)
                {
                    return res;
                }

                // Both steps run inside this single lock, so no other wrapped call can come
                // between steps 0 and 1.
                return _inMotionService.startGasFlowAdjustment(1);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The tower position and tower come before the token, in the same order as manOpTowerPos
        /// takes them.
        /// </summary>
        public async Task<InMotionError> MoveTowerToPosition(EInMotionTowerPositionLARS TowerPosition, EInMotionTower tower, CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.manOpTowerPos(TowerPosition,tower);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Runs step 2 of the gas flow adjustment, which is kept separate from steps 0 and 1.
        /// </summary>
        public async Task<InMotionError> StartGasFlowAdjustmentPartTwo(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // This takes the lock anew, so other calls can run between StartGasFlowAdjustment
                // and this step.
                return _inMotionService.startGasFlowAdjustment(2);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The step number goes to performGasFlowAdjustment as given, and only the value is checked
        /// for null.
        /// </summary>
        public async Task<InMotionError> PerformGasFlowAdjustment(CancellationToken cancellationToken, int step,
            float? value)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // A null value returns errorCode 1 and the adjustment step is not performed.
                if (value.HasValue)
                {
                    return _inMotionService.performGasFlowAdjustment(step, value.Value);
                }
                return new InMotionError {errorCode = 1};
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Saves the gas flow adjustment in its own locked call, after whatever steps the caller
        /// has run.
        /// </summary>
        public async Task<InMotionError> SaveGasFlowAdjustment(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.saveGasFlowAdjustment();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Because the arguments are evaluated inside the try, an exception from runDiagnostics or
        /// detectDeviceType also releases the lock through finally.
        /// </summary>
        public async Task<InMotionHWDetectionResults> HwDetectionCheck(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // Diagnostics run first and device type detection second, both inside this single
                // lock, and their results feed the detection check.
                return _inMotionService.hwDetectionCheck(_inMotionService.runDiagnostics(), _inMotionService.detectDeviceType());
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Same service call as OpenPXValve above.
        /// </summary>
        public async Task<InMotionError> OpenPxValve(EInMotionPXValve pxValve, CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.openPXValve(pxValve);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionError> ClosePxValve(EInMotionPXValve pxValve, CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.closePXValve(pxValve);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Always passes force as true to the firmware update.
        /// </summary>
        public async Task<InMotionError> UpdateFirmware(string fileName, CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // The update runs while holding the lock, so every other device call waits until
                // it has finished.
                var force = true;
                return _inMotionService.updateFirmware(fileName, force);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The arm cycle count is returned as the service's int.
        /// </summary>
        public async Task<int> GetNrOfArmCycles(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getNrOfArmCycles();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<int> GetNrOfLiftCycles(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getNrOfLiftCycles();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<int> GetNrOfRackMovements(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getNrOfRackMovements();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Operating hours come back as an int. Like the cycle counters, they are read without
        /// conversion.
        /// </summary>
        public async Task<int> GetOperatingHours(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.getOperatingHours();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The PX pump and speed come before the token here, unlike the general pump methods, which
        /// take the token first.
        /// </summary>
        public async Task<InMotionError> StartPxPump(EInMotionPXPump pxPump, uint? speed,
            CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // A null speed returns errorCode 1 and leaves the PX pump untouched.
                if (speed.HasValue)
                {
                    return _inMotionService.startPXPump(pxPump, speed.Value);
                }
                return new InMotionError {errorCode = 1};
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Stops the given PX pump. There is no null speed path here.
        /// </summary>
        public async Task<InMotionError> StopPxPump(EInMotionPXPump pxPump, CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.stopPXPump(pxPump);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<InMotionPXFillPumpResults> StartPxStandardTest(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // Awaited under the lock, so other calls wait for the whole fill pump test. Only
                // StopPxTest can act on the device during it.
                return await _inMotionService.startPXFillPumpTest();
            }
            finally
            {
                _semaphore.Release();
            }
        }


        /// <summary>
        /// This is the only device method that does not take the semaphore. It has to run while a
        /// PX test started by another method still holds the lock, otherwise it would wait until
        /// that test had ended.
        /// </summary>
        public async Task<InMotionError> StopPxTest(CancellationToken cancellationToken)
        {
            try
            {
                // stopTest runs without the lock, so it can execute while a PX test's service call
                // is in progress on another call path.
                _inMotionService.stopTest();

                // This awaits an already completed task and adds no delay. The method runs
                // synchronously.
                await Task.FromResult(0);

                return new InMotionError {errorCode = 0};
            }
            catch
            {
                // Any exception from stopTest is swallowed, and errorCode 0 is returned on both
                // paths.
                return new InMotionError {errorCode = 0};
            }
        }


        public async Task<InMotionPXSafetyCoverResults> StartPxSafetyCoverTest(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // The safety cover check is given a fixed timeout of 30000. Its unit is set by the
                // service.
                var timeout = (uint) 30000;
                // The token is not passed to startPXSafetyCoverCheck, so cancelling after the wait
                // does not end the check. Only StopPxTest can act on the device meanwhile.
                return await _inMotionService.startPXSafetyCoverCheck(timeout);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// As with the fill pump test, no token reaches the service, so only the wait for the lock
        /// can be cancelled.
        /// </summary>
        public async Task<InMotionPXPressureLeakageResults> StartPxExtendedTest(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return await _inMotionService.startPXPressureLeakageTest();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Resets the PX statistics for the given error source while holding the lock.
        /// </summary>
        public async Task<InMotionError> ResetDeviceStats_PX(CancellationToken cancellationToken, EInMotionErrorSource eInMotionErrorSource)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return _inMotionService.resetDeviceStats_PX(eInMotionErrorSource);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// IsOpen means only that the connection is not closed and the semaphore still exists. It
        /// can be set to false but never to
        /// true, so a closed connection cannot be reopened through this property.
        /// </summary>
        public bool IsOpen
        {
            // Example: after CloseAsync this returns false. After Dispose it also returns false,
            // because the semaphore is null, even if CloseAsync never ran.
            get => _semaphore != null && !_isClosed;
            set
            {
                // Reopening is refused because a closed connection cannot be brought back.
                if (value)
                {
                    // Assigning true throws even while the connection is still open, where it
                    // would change nothing.
                    throw new InvalidOperationException();
                }

                // The closed check makes a second close a no-op, so ConnectionFailed fires at most
                // once.
                if (_semaphore != null && !_isClosed)
                {
                    // The semaphore is kept so a call that holds or awaits it can still release
                    // it. It is disposed in Dispose.
                    _isClosed = true;

                    // The handler is copied into a local so a subscriber that detaches in between
                    // cannot cause a null invocation.
                    var handler = ConnectionFailed;
                    if (handler != null)
                    {
                        // Exceptions from a subscriber are logged and swallowed so the close still
                        // completes.
                        try
                        {
                            // The handler runs synchronously on the setter's thread after
                            // _isClosed is already true, so a handler that reads IsOpen sees
                            // false.
                            handler(this, EventArgs.Empty);
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e);
                        }
                    }
                }
            }
        }
    }
}
