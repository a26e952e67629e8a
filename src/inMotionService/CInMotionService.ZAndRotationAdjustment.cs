/*
 * Runs the device's Z-height, rotation and PX vial-detection adjustment procedures and stores
 * their results as motor adjustment values. The Z path reads each tower's lift position at four
 * beakers and keeps each offset from the rack's expected beaker height in per-beaker arrays. Once
 * all four beakers are done, it averages them into calValueZ1/calValueZ2 and saves them, after
 * tolerance and outlier checks. The rotation paths measure tower A against a reference taken at
 * start. The start, step and save calls share fields such as rotationHomePosition,
 * rotationOldAdjustValue and pxRaRes, so each start must run before its step and save calls. Most
 * operations check the connection first, return an InMotionError instead of throwing, convert
 * device adapter exceptions through handleException, and finish with resetMechanics.
 */
using System;
using System.Linq;



namespace inMotionService
{
    public partial class CInMotionService
    {
        // Perform Z-Adjustment with manual position
        private InMotionError saveManualZAdj()
        {
            // A fresh InMotionError means success; each step below replaces it, and the first step
            // that reports isSet() ends the sequence early.
            InMotionError tfRes = new InMotionError();

            if (!connectionstate.connected)
            {
                tfRes.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return tfRes;
            }

            try
            {
                // Fills manualCalValueZ1/Z2 from the towers' current positions, which the save
                // step then copies into calValueZ1/Z2.
                tfRes = calcManualZAdjPos();
                if (tfRes.isSet())
                {
                    return tfRes;
                }

                // Passing manualAdj = true skips the four-beaker completeness check and the PX
                // outlier check in saveZAdjustment, because only one manual position exists.
                tfRes = saveZAdjustmentFromLARS(true);
                if (tfRes.isSet())
                {
                    return tfRes;
                }

                tfRes = resetMechanics();
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                tfRes.handleException(e.Message);
                // The adapter exception is finalized after its message has been copied into the
                // error result.
                e.finalize();
            }

            return tfRes;
        }

        protected InMotionError CalculateZAdjustmentPosition(uint beaker)
        {
            // Defaults to the LARS variant, so tolerance lookups use the maxZAdjustmentBeaker
            // limit.
            return CalculateZAdjustmentPosition(beaker, true);
        }

        /// <summary>
        /// Records one beaker's Z offsets for tower A and, if present, tower B, and averages all
        /// four beakers once every beaker is marked done. The beaker index is used directly for the
        /// arrays; the completeness loop only covers indices 0 to 3.
        /// </summary>
        protected InMotionError CalculateZAdjustmentPosition(uint beaker, bool bLars)
        {
            InMotionError res = new InMotionError();

            int stepsZatBeaker;
            // bLars chooses the type-specific tolerance key: maxZAdjustmentBeaker when true,
            // maxZAdjustmentLarsClosed when false.
            EInMotionTOL_TypeSpecific lim = bLars ? EInMotionTOL_TypeSpecific.maxZAdjustmentBeaker : EInMotionTOL_TypeSpecific.maxZAdjustmentLarsClosed;
            int tol = getTypeSpecificTOL(lim, getDeviceFamilyFromRackType(rack));

            // Non-PX racks derive the expected lift steps from the rack type and beaker height. PX
            // racks read the value from the vial detection sensor, which yields INVALID_VALUE_INT
            // when the read throws.
            if (rack.family != EModernTimes_RackFamily.eModernTimesRackFamily_PX)
            {
                stepsZatBeaker = RackParameters.CalcStepsZatBeakerPosition(rackType, (int)rack.beakerHeight);
            }
            else
            {
                stepsZatBeaker = getLiftSteps_PXVial();
            }

            int posA = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA);
            // The offset is the measured position minus the expected one. For example, posA 1520
            // and stepsZatBeaker 1500 give 20, which must not exceed tol in absolute value.
            calValuesTowerA[beaker] = posA - stepsZatBeaker;
            // defaultSamplePos and absPositionsTowerA are written before the tolerance check, so
            // they keep this beaker's values even if it is rejected.
            defaultSamplePos = stepsZatBeaker;
            absPositionsTowerA[beaker] = posA;

            if (Math.Abs(calValuesTowerA[beaker]) > tol)
            {
                InMotionError err = new InMotionError();
                err.setError(EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue, "Tower A", Math.Abs(calValuesTowerA[beaker]).ToString() + " (Limit: " + tol.ToString() + ")");
                // An out-of-tolerance tower A returns before tower B is measured and before the
                // beaker is marked done, so the beaker has to be repeated.
                return err;
            }

            if (towerB_available)
            {
                int posB = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerB);
                calValuesTowerB[beaker] = posB - stepsZatBeaker;
                absPositionsTowerB[beaker] = posB;

                if (Math.Abs(calValuesTowerB[beaker]) > tol)
                {
                    InMotionError err = new InMotionError();
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue, "Tower B", Math.Abs(calValuesTowerB[beaker]).ToString() + " (Limit: " + tol.ToString() + ")");
                    return err;
                }
            }

            // The beaker only counts as done after both towers passed their tolerance check.
            zAdjustmentBeakersDone[beaker] = true;
            Boolean allSet = true;
            for (int i = 0; i < 4; i++)
            {
                // With &= every flag must be true; one missing beaker leaves allSet false and the
                // averages untouched.
                allSet &= zAdjustmentBeakersDone[i]; ;
            }
            if (allSet)
            {
                int sumA = 0;
                int sumB = 0;
                for (int i = 0; i < 4; i++)
                {
                    sumA += calValuesTowerA[i];
                    sumB += calValuesTowerB[i];
                }
                // Integer division truncates toward zero. For example, offsets 20, 22, 18 and 21
                // sum to 81, and 81 / 4 gives 20; a sum of -81 gives -20.
                int avgA = sumA / 4;
                int avgB = sumB / 4;
                calValueZ1 = avgA;
                calValueZ2 = avgB;
            }

            return res;
        }

        /// <summary>
        /// Calculate z adjustment with manual position
        /// </summary>
        /// <returns></returns>
        private InMotionError calcManualZAdjPos()
        {
            InMotionError res = new InMotionError();

            int stepsZatBeaker;

            if (rack.family != EModernTimes_RackFamily.eModernTimesRackFamily_PX)
            {
                stepsZatBeaker = RackParameters.CalcStepsZatBeakerPosition(rackType, (int)rack.beakerHeight);
            }
            else
            {
                stepsZatBeaker = getLiftSteps_PXVial();
            }

            int posA = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA);
            // Same offset rule as the per-beaker path: the current lift position minus the steps
            // expected at the beaker.
            manualCalValueZ1 = posA - stepsZatBeaker;

            // Without tower B, manualCalValueZ2 keeps its previous value, which saveZAdjustment
            // still copies into calValueZ2.
            if (towerB_available)
            {
                int posB = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerB);
                manualCalValueZ2 = posB - stepsZatBeaker;
            }

            return res;
        }

        /// <summary>
        /// Rejects a set of four per-beaker offsets when any one of them lies farther from their
        /// mean than the PX outlier limit, with a separate limit for LARS.
        /// </summary>
        private InMotionError checkZAdjOutlier(EInMotionTower towerId, bool bLars)
        {
            InMotionError err = new InMotionError();
            int[] calValues = new int[4];

            double deltaMax;

            int maxDelta = bLars ? TOL.maxPXTowerAdjustmentOutlierLARS : TOL.maxPXTowerAdjustmentOutlier;

            string towerString;

            // Any tower id other than tower B falls through to the tower A values.
            if (towerId == EInMotionTower.eInMotionTower_TowerB)
            {
                for (uint i = 0; i < 4; i++)
                {
                    calValues[i] = calValuesTowerB[i];
                }
                towerString = "Tower B";
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    calValues[i] = calValuesTowerA[i];
                }
                towerString = "Tower A";
            }

            // LINQ Average returns a double, so the deviation below is fractional. For example,
            // values 10, 12, 14 and 40 average 19, and 40 deviates by 21.0.
            double avgCalValue = calValues.Average();

            foreach (int calValue in calValues)
            {
                deltaMax = Math.Abs(calValue - avgCalValue);

                // The first value over the limit stops the scan; the reported difference is that
                // value's distance from the mean.
                if (deltaMax > maxDelta)
                {
                    string errorString = "Outlier detected: Difference between lowest and highest adjustment position too large. Please make sure all vials have the same height and repeat the adjustment.";

                    err.setError(
                        EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue,
                        towerString,
                        errorString + " Difference: " + deltaMax.ToString() + " (Limit: " + maxDelta.ToString() + ")"
                    );
                    return err;
                }
            }
            // An untouched error object means no outlier was found.
            return err;
        }

        /// <summary>
        /// Public entry for saving an automatic (non-manual) Z adjustment with LARS limits.
        /// </summary>
        public InMotionError saveZAdjustmentFromLARS()
        {
            return saveZAdjustmentFromLARS(false);
        }

        /// <summary>
        /// Fixes bLars to true while passing through the manual flag, so both the manual and the
        /// automatic LARS paths share one save routine.
        /// </summary>
        private InMotionError saveZAdjustmentFromLARS(bool manualAdj)
        {
            return saveZAdjustment(manualAdj, true);
        }

        /// <summary>
        /// Public overload for the non-manual path; the caller chooses LARS or non-LARS limits.
        /// </summary>
        public InMotionError saveZAdjustment(bool bLars)
        {
            return saveZAdjustment(false, bLars);
        }

        //ThisIsIndeed setter for the CalVal....:
        private InMotionError saveZAdjustment(bool manualAdj, bool bLars)
        {
            InMotionError res = new InMotionError();

            if (!connectionstate.connected)
            {
                res.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            // bLars chooses the tolerance key here: maxZAdjustment when true,
            // maxZAdjustmentLarsClosed when false.
            EInMotionTOL_TypeSpecific lim = bLars ? EInMotionTOL_TypeSpecific.maxZAdjustment : EInMotionTOL_TypeSpecific.maxZAdjustmentLarsClosed;
            int tol = getTypeSpecificTOL(lim, getDeviceFamilyFromRackType(rack));

            Boolean bAllBeakersDone = true;
            for (int i = 0; i < 4; i++)
            {
                bAllBeakersDone &= zAdjustmentBeakersDone[i];
            }

            // Automatic saves require all four beakers to have passed
            // CalculateZAdjustmentPosition, since otherwise calValueZ1/Z2 were never averaged.
            if (!manualAdj && !bAllBeakersDone)
            {
                res.setError(EInMotionErrorCode.eInMotionErrorCode_NotExecuted, "Adjustment not executed completely. Restart Adjustment.", "Missing Adjustment Values from one or more beakers");
                return res;
            }


            if (manualAdj)
            {
                // Manual values overwrite the averaged ones, so a later automatic save without a
                // new measurement would not see them any more.
                calValueZ1 = manualCalValueZ1;
                calValueZ2 = manualCalValueZ2;
            }

            if (Math.Abs(calValueZ1) > tol)
            {
                res.setError(EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue, "Tower A", Math.Abs(calValueZ1).ToString() + " (Limit: " + tol.ToString() + ")");
                return res;
            }
            // The outlier check runs only for tower A, and only on the automatic path, where four
            // per-beaker values exist.
            if (isPXTypeDetected() && !manualAdj)
            {
                res = checkZAdjOutlier(EInMotionTower.eInMotionTower_TowerA, bLars);
                if (res.isSet())
                {
                    return res;
                }
            }
            try
            {
                // Tower A is saved before tower B's tolerance is checked. If tower B is then out
                // of range, tower A's new value has already been written.
                res = saveMotorAdjustment((uint)EInMotionMotorType.eInMotionMotorType_ZMotorTowerA, calValueZ1);
                if (res.isSet())
                {
                    return res;
                }

                if (towerB_available)
                {
                    if (Math.Abs(calValueZ2) > tol)
                    {
                        res.setError(EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue, "Tower B", Math.Abs(calValueZ2).ToString() + " (Limit: " + tol.ToString() + ")");
                        return res;
                    }
                    res = saveMotorAdjustment((uint)EInMotionMotorType.eInMotionMotorType_ZMotorTowerB, calValueZ2);
                    if (res.isSet())
                    {
                        return res;
                    }
                }
                // Mechanics are reset only after both saves succeeded.
                resetMechanics();
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                res.handleException(e.Message);
                e.finalize();
            }

            return res;

        }

        public InMotionZAutoAdjustmentResults startZAdjustmentWorkflowFromLARS()
        {
            // Reads the beaker height from the device. A failed or disconnected read yields 0,
            // which then goes to startZAdjustment.
            return startZAdjustmentWorkflowFromLARS(getBeakerHeightInMM());
        }

        public InMotionZAutoAdjustmentResults startZAdjustmentWorkflowFromLARS(uint beakerHeight)
        {
            return startZAdjustmentWorkflow(beakerHeight, true);
        }

        public InMotionZAutoAdjustmentResults startZAdjustmentWorkflow(bool bLars)
        {
            return startZAdjustmentWorkflow(getBeakerHeightInMM(), bLars);
        }

        /// <summary>
        /// Full automatic Z workflow: start, visit beakers 0 to 3 in order, then save. Intermediate
        /// arrays are copied into the result after each beaker, so a failure still reports the
        /// values gathered so far.
        /// </summary>
        public InMotionZAutoAdjustmentResults startZAdjustmentWorkflow(uint beakerHeight, bool bLars)
        {
            InMotionZAutoAdjustmentResults res = new InMotionZAutoAdjustmentResults();

            // startZAdjustment gets the beaker height and the LARS flag first; if it fails, no
            // beaker is visited.
            res.error = startZAdjustment(beakerHeight, bLars);
            if (res.error.isSet())
            {
                return res;
            }

            for (uint i = 0; i < 4; i++)
            {
                res.error = zAdjustmentMoveToBeaker(i, bLars);
                // The copy happens before the error check, so the failing beaker's entries, which
                // may be stale, are included too.
                res.calValuesTowerA[i] = calValuesTowerA[i];
                res.calValuesTowerB[i] = calValuesTowerB[i];
                res.absPositionsTowerA[i] = absPositionsTowerA[i];
                res.absPositionsTowerB[i] = absPositionsTowerB[i];

                res.beakerDetection = beakerDetection;
                res.defaultSamplePos = defaultSamplePos;

                if (res.error.isSet())
                {
                    // Any beaker failure cancels the adjustment and returns, leaving the remaining
                    // beakers unvisited.
                    cancelZAdjustmentFromLARS(bLars);
                    return res;
                }
            }

            // Goes through the public overload, so manualAdj is false and all four beakers must be
            // marked done.
            res.error = saveZAdjustment(bLars);

            // The averaged values are reported even when saving failed, which lets the caller see
            // a rejected value.
            res.calValueZ1 = calValueZ1;
            res.calValueZ2 = calValueZ2;

            if (!res.error.isSet())
            {
                res.success = true;
            }
            else
            {
                cancelZAdjustmentFromLARS(bLars);
            }
            return res;
        }

        //WrapperForSystemAdapter: use saveZAdjustment() to persist the new Setting
        public int getMotorAdjustmentValue(uint motorId)
        {
            int adjustment = 0;
            try
            {
                // On an adapter exception the exception is finalized and -999999 is returned
                // instead of throwing, so callers must treat that number as a failed read.
                adjustment = device.getMotorAdjustment(motorId);
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                e.finalize();
                adjustment = -999999;
            }

            return adjustment;
        }

        public int getDefaultMotorAdjustment(uint motorId)
        {
            int adjustment = 0;
            try
            {
                // Same -999999 return on failure as getMotorAdjustmentValue, but it reads the
                // device's default adjustment for the motor.
                adjustment = device.getMotorDefaultAdjustment(motorId);
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                e.finalize();
                adjustment = -999999;
            }

            return adjustment;
        }

        public uint getBeakerHeightInMM()
        {
            if (!connectionstate.connected)
            {
                return 0;
            }

            try
            {
                // Reads rack 0's stored beaker height and divides it by 10 with integer
                // truncation, so 455 becomes 45. A disconnect or an adapter exception both return
                // 0.
                return device.getRackInfo(0).m_beakerHeight / 10;
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                e.finalize();
                return 0;
            }
        }

        private int getLiftSteps_PXVial()
        {
            try
            {
                // The PX vial detection sensor's test value is used directly as the lift step
                // count for the beaker height.
                return device.getSensorValueTest((uint)EInMotionStandAloneSensors.eInMotionStandAloneSensor_PXVialDetection);
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                e.finalize();
                // INVALID_VALUE_INT is returned on failure, and Z adjustment callers use it as
                // stepsZatBeaker without a check.
                return INVALID_VALUE_INT;
            }
        }

        /// <summary>
        /// Starts a KF rotation adjustment by homing, remembering the current rotation adjustment,
        /// and taking tower A's position as the reference for later steps and saves.
        /// </summary>
        public InMotionError startRotationAdjustmentFromLARS()
        {
            InMotionError tfRes = new InMotionError();

            if (!connectionstate.connected)
            {
                tfRes.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return tfRes;
            }

            try
            {
                EInMotionDeviceFamily deviceFamily = detectDeviceFamily();
                uint mt;

                // Only the KF family has a rotation motor here; every other family is rejected
                // before anything moves.
                switch (deviceFamily)
                {
                    case EInMotionDeviceFamily.KF:
                        mt = (uint)EInMotionMotorType.eInMotionMotorType_RotationMotorPx;
                        break;
                    default:
                        tfRes.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType,
                           EInMotionErrorSource.eInMotionErrorSource_HwConfig,
                           EInMotionErrorDetail.eInMotionErrorDetail_FunctionBoard_Generic);
                        return tfRes;
                }

                // Mechanics are reset first so tower A is at its home position when the reference
                // is taken below.
                tfRes = resetMechanics();
                if (tfRes.isSet())
                {
                    return tfRes;
                }

                // The old adjustment is kept so that later readings can be expressed as an
                // absolute adjustment value, not as a movement since start.
                rotationOldAdjustValue = getMotorAdjustment(mt);

                // An invalid rack stops the procedure after homing, which leaves the reference
                // positions from any earlier run in place.
                if (!checkRack())
                {
                    InMotionError err = new InMotionError();
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_RackType, "Rack Type invalid", "Rack type detected: " + rackType.ToString());
                    return err;
                }

                rotationHomePosition = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA);

                // The position that corresponds to an adjustment of zero. For example, home 1000
                // with an old adjustment of 5 gives 995.
                rotationDefaultPositionSteps = rotationHomePosition - rotationOldAdjustValue;
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                tfRes.handleException(e.Message);
                e.finalize();
            }

            return tfRes;
        }

        /// <summary>
        /// Moves tower A by 3 position units per call (up subtracts, down adds) and reports the
        /// resulting adjustment value. It relies on rotationHomePosition and rotationOldAdjustValue
        /// from startRotationAdjustmentFromLARS.
        /// </summary>
        public FinalInspectionMotorAdjustmentResults rotationAdjustmentStep(bool up)
        {
            FinalInspectionMotorAdjustmentResults res;
            res = new FinalInspectionMotorAdjustmentResults();

            res.error = new InMotionError();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);

                res.pos = 0;
                return res;
            }

            try
            {
                EInMotionDeviceFamily deviceFamily = detectDeviceFamily();

                if (deviceFamily != EInMotionDeviceFamily.KF)
                {
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType,
                        EInMotionErrorSource.eInMotionErrorSource_HwConfig,
                        EInMotionErrorDetail.eInMotionErrorDetail_DetectKFFunctionBoard);

                    res.pos = 0;
                    return res;
                }

                // Each step is relative to the current position, so repeated calls add up: three
                // up-steps move tower A by -9.
                int absPosTest = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA);

                if (deviceFamily == EInMotionDeviceFamily.KF)
                {
                    if (up)
                    {
                        absPosTest -= 3;
                    }
                    else
                    {
                        absPosTest += 3;
                    }

                    int dummy = 0;
                    if (gotoTestPosition((uint)EInMotionTower.eInMotionTower_TowerA, absPosTest, true, true, ref dummy).isSet())
                    {
                        // A fatal error in the receiver thread takes priority over the timeout,
                        // and it returns with pos 0.
                        if (receiverThread.isFatalError())
                        {
                            res.error.setFatalError(receiverThread.getFatalError());
                            res.pos = 0;
                            return res;
                        }
                        // A non-fatal move failure is reported as a motor test command timeout,
                        // but pos is still computed from where the tower ended up.
                        res.error.setError(EInMotionErrorCode.eInMotionErrorCode_Timeout,
                            EModernTimes_MsgIdCode.eModernTimes_MsgIdMotorTestCommand);
                    }
                    // Current position minus home plus the old adjustment. For example, home 1000,
                    // old adjustment 5 and a current position of 997 give 2.
                    res.pos = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA)
                                                    - rotationHomePosition + rotationOldAdjustValue;
                }
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                res.error.handleException(e.Message);

                res.pos = 0;
                e.finalize();
                return res;
            }

            return res;
        }

        /// <summary>
        /// Computes the rotation adjustment from tower A's current position, checks its limits,
        /// writes it to the rotation motor, and homes. KF and PX use different references.
        /// </summary>
        public InMotionError saveRotationAdjustmentFromLARS()
        {
            InMotionError tfRes = new InMotionError();

            if (!connectionstate.connected)
            {
                tfRes.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return tfRes;
            }

            try
            {
                EInMotionDeviceFamily deviceFamily = detectDeviceFamily();

                if (deviceFamily != EInMotionDeviceFamily.KF && deviceFamily != EInMotionDeviceFamily.PX)
                {
                    tfRes.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType,
                       EInMotionErrorSource.eInMotionErrorSource_HwConfig,
                       EInMotionErrorDetail.eInMotionErrorDetail_FunctionBoard_Generic);
                    return tfRes;
                }

                int adjValue = 0;
                if (deviceFamily == EInMotionDeviceFamily.KF)
                {
                    // Uses the same formula as rotationAdjustmentStep, so the saved value matches
                    // the last reported pos.
                    adjValue = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA) - rotationHomePosition + rotationOldAdjustValue;
                }
                else if (deviceFamily == EInMotionDeviceFamily.PX)
                {
                    // The PX branch needs rotationDefaultPositionSteps above INVALID_VALUE_INT
                    // before the subtraction below is meaningful.
                    tfRes = isRotationAdjInitialized();
                    if (tfRes.isSet())
                    {
                        return tfRes;
                    }

                    adjValue = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA) - rotationDefaultPositionSteps;
                }

                // PX values are checked against the PX step range, and KF values against a
                // symmetric type-specific limit.
                tfRes = checkLimitsRotationAdj(adjValue, deviceFamily);
                if (tfRes.isSet())
                {
                    return tfRes;
                }

                // Both families write to the RotationMotorPx motor adjustment.
                InMotionError saveRes = saveMotorAdjustment((uint)EInMotionMotorType.eInMotionMotorType_RotationMotorPx, adjValue);
                if (saveRes.isSet())
                {
                    return saveRes;
                }

                tfRes = resetMechanics();
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                tfRes.handleException(e.Message);
                e.finalize();
            }

            return tfRes;
        }

        /// <summary>
        /// Starts the PX rotation adjustment by replacing pxRaRes with a new result, homing, and
        /// recording the position that corresponds to a zero RotationLiftPosVials adjustment. Later
        /// step and save calls depend on this state.
        /// </summary>
        public InMotionError startRotationAdjustmentPX()
        {
            // Any earlier PX rotation state is discarded here, including on a disconnect.
            pxRaRes = new InMotionPXRotationAdjRes();

            if (!connectionstate.connected)
            {
                pxRaRes.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return pxRaRes.error;
            }

            try
            {
                pxRaRes.deviceFamily = detectDeviceFamily();

                if (pxRaRes.deviceFamily != EInMotionDeviceFamily.PX)
                {
                    pxRaRes.error.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType,
                      EInMotionErrorSource.eInMotionErrorSource_HwConfig,
                      EInMotionErrorDetail.eInMotionErrorDetail_DetectPXFunctionBoard);

                    return pxRaRes.error;
                }

                pxRaRes.error = resetMechanics();
                if (pxRaRes.error.isSet())
                {
                    return pxRaRes.error;
                }

                // next operation expects towerA in any position after homing BUT NOT at the correct height for reaching the function board slot
                int absPos;
                // With adjInDmm the reference is taken from getLiftPosDMM, so later values must
                // use the same source to be comparable.
                if (adjInDmm)
                {
                    absPos = (int)getLiftPosDMM(EInMotionTower.eInMotionTower_TowerA);
                }
                else
                {
                    absPos = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA);
                }

                // For example, a position of 4000 with a stored RotationLiftPosVials adjustment of
                // 150 gives a default of 3850.
                pxRaRes.defaultRotatePosFromHomeSteps = absPos - getMotorAdjustment((uint)EInMotionMotorType.eInMotionMotorType_RotationLiftPosVials);
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                pxRaRes.error.handleException(e.Message);
                e.finalize();
            }

            return pxRaRes.error;
        }

        /// <summary>
        /// Moves tower A by 6 position units per call (up subtracts, down adds) and reports the
        /// position and its offset from the default that startRotationAdjustmentPX recorded.
        /// </summary>
        public FinalInspectionMotorAdjustmentResults rotationAdjustmentStepPX(bool up)
        {
            FinalInspectionMotorAdjustmentResults res;
            res = new FinalInspectionMotorAdjustmentResults();

            res.error = new InMotionError();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            // Refuses to move until startRotationAdjustmentPX has initialized pxRaRes.
            if (pxRaRes == null || !pxRaRes.isAdjInitialized())
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_UnableToStart,
                   EInMotionErrorSource.eInMotionErrorSource_RotationAdjustment,
                   EInMotionErrorDetail.eInMotionErrorDetail_AdjPreReq_Initialize);

                return res;
            }

            if (pxRaRes.deviceFamily != EInMotionDeviceFamily.PX)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType,
                    EInMotionErrorSource.eInMotionErrorSource_HwConfig,
                    EInMotionErrorDetail.eInMotionErrorDetail_DetectPXFunctionBoard);

                return res;
            }

            try
            {
                int absPosTest = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA);

                if (up)
                {
                    absPosTest -= 6;
                }
                else
                {
                    absPosTest += 6;
                }

                int dummy = 0;
                // This call passes false as its third argument, where the KF step passes true, and
                // any error returns with pos and adjOffset set to 0.
                res.error = gotoTestPosition((uint)EInMotionTower.eInMotionTower_TowerA, absPosTest, false, true, ref dummy);

                if (res.error.isSet())
                {
                    res.pos = 0;
                    res.adjOffset = 0;
                    return res;
                }

                int absPos;
                if (adjInDmm)
                {
                    absPos = (int)getLiftPosDMM(EInMotionTower.eInMotionTower_TowerA);
                }
                else
                {
                    // Without the adjInDmm option the requested target is reported rather than a
                    // new position reading.
                    absPos = absPosTest;
                }

                res.pos = absPos;
                // For example, pos 3862 against a default of 3850 gives an offset of 12.
                res.adjOffset = res.pos - pxRaRes.defaultRotatePosFromHomeSteps;

                // A non-zero light barrier reading flags an error, but pos and adjOffset are still
                // returned so the operator can keep stepping.
                if (getSensorValue(EModernTimes_SensorStateTest.RotationPositionTowerA) != 0)
                {
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue,
                    EInMotionErrorSource.eInMotionErrorSource_RotationAdjustment,
                    EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierNotInterrupted);
                }
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                res.error.handleException(e.Message);

                res.pos = 0;
                res.adjOffset = 0;
                e.finalize();
                return res;
            }

            return res;
        }

        /// <summary>
        /// Validates and saves the PX rotation adjustment in two stages: first the lift position
        /// offset for the vial slot, then the rotation column offset that
        /// determinePXRotateOffsetSteps computes. Mechanics are homed at the end. success is set
        /// only when every stage passed.
        /// </summary>
        public InMotionPXRotationAdjRes saveRotationAdjPX()
        {
            // Without a prior start, a new result carrying the error replaces pxRaRes, so later
            // calls still see it as not initialized.
            if (pxRaRes == null || !pxRaRes.isAdjInitialized())
            {
                pxRaRes = new InMotionPXRotationAdjRes();
                pxRaRes.error.setError(EInMotionErrorCode.eInMotionErrorCode_UnableToStart,
                   EInMotionErrorSource.eInMotionErrorSource_RotationAdjustment,
                   EInMotionErrorDetail.eInMotionErrorDetail_AdjPreReq_Initialize);

                return pxRaRes;
            }

            if (!connectionstate.connected)
            {
                pxRaRes.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return pxRaRes;
            }

            try
            {
                // bail out if PX type not possibly due to incorrect device active while detect picked another mentched type
                if (!isPXTypeDetected())
                {
                    pxRaRes.error.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType,
                       EInMotionErrorSource.eInMotionErrorSource_HwConfig,
                       EInMotionErrorDetail.eInMotionErrorDetail_DetectPXFunctionBoard);

                    return pxRaRes;
                }

                int absPos;
                if (adjInDmm)
                {
                    absPos = (int)getLiftPosDMM(EInMotionTower.eInMotionTower_TowerA);
                    // In the adjInDmm case the step position is stored separately, because
                    // determinePXRotateOffsetSteps needs steps, not the DMM reading.
                    pxRaRes.tempAbsPosSteps = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA);
                }
                else
                {
                    absPos = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA);
                }

                pxRaRes.rotateAbsPosFromHomeSteps = absPos;
                // Offset from the default recorded at start. For example, 3870 minus 3850 gives
                // 20, which must lie within the PX limits.
                pxRaRes.rotateOffsetFromHomeSteps = pxRaRes.rotateAbsPosFromHomeSteps - pxRaRes.defaultRotatePosFromHomeSteps;

                // The DMM limits apply only when adjInDmm is set; otherwise the step limits are
                // used.
                pxRaRes.error = checkLimitsRotationAdj_PX(pxRaRes.rotateOffsetFromHomeSteps, adjInDmm);
                if (pxRaRes.error.isSet())
                {
                    return pxRaRes;
                }

                // The light barrier must read 0 at the chosen position, or nothing is saved.
                if (getSensorValue(EModernTimes_SensorStateTest.RotationPositionTowerA) != 0)
                {
                    pxRaRes.error.setError(EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue,
                        EInMotionErrorSource.eInMotionErrorSource_RotationAdjustment,
                        EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierNotInterrupted);
                    return pxRaRes;
                }

                // RotationLiftPosVials is written before the column offset is computed, so a
                // failure in the next stage leaves this first value already stored.
                pxRaRes.error = saveMotorAdjustment(
                   (uint)EInMotionMotorType.eInMotionMotorType_RotationLiftPosVials, pxRaRes.rotateOffsetFromHomeSteps);

                if (pxRaRes.error.isSet())
                {
                    return pxRaRes;
                }

                pxRaRes.error = determinePXRotateOffsetSteps();

                if (pxRaRes.error.isSet())
                {
                    return pxRaRes;
                }

                pxRaRes.error = resetMechanics();

                if (!pxRaRes.error.isSet())
                {
                    pxRaRes.success = true;
                }
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                pxRaRes.error.handleException(e.Message);
                e.finalize();
            }

            return pxRaRes;
        }

        /// <summary>
        /// Drives tower A to the vial detect position and then to the rotate position, and derives
        /// the rotation column offset from where it lands there. This offset is saved as the
        /// RotationAdjColumn adjustment.
        /// </summary>
        private InMotionError determinePXRotateOffsetSteps()
        {
            // The order matters: the rotate position is approached only after the vial detect
            // position has been reached.
            InMotionError err = manOpTowerPos(EInMotionTowerPositionLARS.towerPos_PXVialDetect);
            if (err.isSet())
            {
                return err;
            }

            err = manOpTowerPos(EInMotionTowerPositionLARS.towerPos_Rotate);
            if (err.isSet())
            {
                return err;
            }


            // Adds the currently stored column adjustment to the reached position to get the
            // unadjusted rotate position.
            pxRaRes.defaultRotatePosSteps = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA)
                + getMotorAdjustment((uint)EInMotionMotorType.eInMotionMotorType_RotationAdjColumn);

            int relPos = 0;
            if (adjInDmm)
            {
                relPos = pxRaRes.tempAbsPosSteps;
                // pxRaRes.tempAbsPosSteps is only valid for a blocked slot while DMM detection is used !!
            }
            else
            {
                relPos = pxRaRes.rotateAbsPosFromHomeSteps;
            }

            // For example, a reached position of 5000 and a column adjustment of 20 give a default
            // of 5020. With relPos 4900 the offset is 120, and rotateOffsetAbsPosSteps works back
            // to 4900.
            pxRaRes.rotateOffsetSteps = pxRaRes.defaultRotatePosSteps - relPos;
            pxRaRes.rotateOffsetAbsPosSteps = pxRaRes.defaultRotatePosSteps - pxRaRes.rotateOffsetSteps;

            // Only the step limits are used here, even when adjInDmm is set, because relPos is
            // always in steps.
            pxRaRes.error = checkLimitsRotationAdj_PX(pxRaRes.rotateOffsetSteps);
            if (pxRaRes.error.isSet())
            {
                return pxRaRes.error;
            }

            pxRaRes.error = saveMotorAdjustment(
                (uint)EInMotionMotorType.eInMotionMotorType_RotationAdjColumn, pxRaRes.rotateOffsetSteps);

            return (pxRaRes.error);
        }

        /// <summary>
        /// Lets the operator check the current rotation adjustment by moving the mechanics. PX
        /// devices run manOpArm on tower A; other devices move the rack forward to a start
        /// position, back to an end position, and then home.
        /// </summary>
        public InMotionError checkRotationAdjustment()
        {
            InMotionError res = new InMotionError();

            if (!connectionstate.connected)
            {
                res.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            try
            {
                if (isPXTypeDetected())
                {
                    res = manOpArm(EInMotionTower.eInMotionTower_TowerA);
                }
                else
                {
                    // The result of checkRack is not used; the call is there for its effect on
                    // rack and rackType, which the next lines read.
                    checkRack();

                    uint sampleStartPos = 3;
                    if (rackType == EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL_6pos)
                    {
                        sampleStartPos = 2;
                    }

                    // The end position mirrors the start from the far end: 12 reachable beakers
                    // with a start of 3 give 9. The subtraction is unsigned, so the count must be
                    // at least sampleStartPos.
                    uint sampleEndPos = (uint)rack.nrOfReachableBeakers - sampleStartPos;

                    res = moveRackToPosition(sampleStartPos,
                    EModernTimes_Direction.eModernTimes_ForwardDirect);
                    if (res.isSet())
                    {
                        return res;
                    }

                    res = moveRackToPosition(sampleEndPos,
                                         EModernTimes_Direction.eModernTimes_BackwardDirect);
                    if (res.isSet())
                    {
                        return res;
                    }

                    res = resetMechanics();
                }
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                res.handleException(e.Message);
                e.finalize();
            }

            return res;
        }

        /// <summary>
        /// Public reset always homes the mechanics after the adjustments are restored.
        /// </summary>
        public InMotionError resetRotationAdj()
        {
            return resetRotationAdj(true);
        }

        private InMotionError resetRotationAdj(bool resetMech)
        {
            InMotionError res = new InMotionError();

            if (!connectionstate.connected)
            {
                res.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            try
            {
                // KF gets a zero rotation adjustment. PX restores the device defaults of both of
                // its rotation motors, and the second write runs only if the first succeeded.
                switch (detectDeviceFamily())
                {
                    case EInMotionDeviceFamily.KF:
                        res = saveMotorAdjustment((uint)EInMotionMotorType.eInMotionMotorType_RotationMotorPx, 0);
                        break;
                    case EInMotionDeviceFamily.PX:
                        //zero value will not work here: device checks for previous adjustment setting
                        res = saveMotorAdjustment((uint)EInMotionMotorType.eInMotionMotorType_RotationLiftPosVials,
                            getDefaultMotorAdjustment((uint)EInMotionMotorType.eInMotionMotorType_RotationLiftPosVials));
                        if (!res.isSet())
                        {
                            res = saveMotorAdjustment((uint)EInMotionMotorType.eInMotionMotorType_RotationAdjColumn,
                                getDefaultMotorAdjustment((uint)EInMotionMotorType.eInMotionMotorType_RotationAdjColumn));
                        }
                        break;
                    default:
                        res.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType,
                           EInMotionErrorSource.eInMotionErrorSource_HwConfig,
                           EInMotionErrorDetail.eInMotionErrorDetail_FunctionBoard_Generic);
                        return res;
                }

                if (res.isSet())
                {
                    return res;
                }

                // Homing is optional so that callers can chain more steps before one reset.
                if (resetMech)
                {
                    res = resetMechanics();
                }
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                res.handleException(e.Message);
                e.finalize();
            }

            return res;
        }

        /// <summary>
        /// PX values go to the asymmetric PX step range. Every other family uses a symmetric limit:
        /// with a limit of 40, any value from -40 to 40 passes.
        /// </summary>
        private InMotionError checkLimitsRotationAdj(int adjValue, EInMotionDeviceFamily deviceFamily)
        {
            InMotionError res = new InMotionError();
            // The type-specific limit is fetched for every family but is only used outside the PX
            // branch.
            int limit = getTypeSpecificTOL(EInMotionTOL_TypeSpecific.maxRotationAdjustment, deviceFamily);

            if (deviceFamily == EInMotionDeviceFamily.PX)
            {
                res = checkLimitsRotationAdj_PX(adjValue);
            }
            else if (Math.Abs(adjValue) > limit)
            {
                res.setError(EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue, "Rotation Adjustment", "Adjustment Value: " + adjValue.ToString() + " (Limit: -" + limit.ToString()
                    + " ... " + limit.ToString() + ")");
            }

            return res;
        }

        /// <summary>
        /// The range is inclusive at both ends. unitIsDMM selects the DMM limits.
        /// </summary>
        private InMotionError checkLimitsRotationAdj_PX(int adjValue, bool unitIsDMM = false)
        {
            InMotionError res = new InMotionError();
            // For example, with a minimum of -50 and a maximum of 50, both -50 and 50 pass and 51
            // fails.
            int valStepsMin = TOL.minPXRotationAdjustment;    // legacy and default usage
            int valStepsMax = TOL.maxPXRotationAdjustment;    // legacy and default usage
            if (unitIsDMM)
            {
                valStepsMin = TOL.minPXRotationAdjustmentDMM; // P19-3777 12240
                valStepsMax = TOL.maxPXRotationAdjustmentDMM; // P19-3777 12240
            }

            if (adjValue < valStepsMin || adjValue > valStepsMax)
            {
                res.setError(EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue, "Rotation Adjustment", "Adjustment Value: " + adjValue.ToString() + " (Limit: " + valStepsMin.ToString()
                    + " ... " + valStepsMax.ToString() + ")");
            }
            return res;
        }

        /// <summary>
        /// Reports UnableToStart while rotationDefaultPositionSteps is at or below
        /// INVALID_VALUE_INT.
        /// </summary>
        private InMotionError isRotationAdjInitialized()
        {
            InMotionError res = new InMotionError();
            if (rotationDefaultPositionSteps <= INVALID_VALUE_INT)
            {
                res.setError(EInMotionErrorCode.eInMotionErrorCode_UnableToStart,
                   EInMotionErrorSource.eInMotionErrorSource_RotationAdjustment,
                   EInMotionErrorDetail.eInMotionErrorDetail_AdjPreReq_Initialize);
            }

            return res;
        }


        /// <summary>
        /// Runs the PX vial detection adjustment in one call: position a test vial at rackPos (2 by
        /// default), then save the lift position reached. The init error is returned in a new
        /// result if positioning fails.
        /// </summary>
        public InMotionPXVialDetectionAdjRes startPXVialDetectionAdj(uint rackPos = 2)
        {
            InMotionPXVialDetectionAdjRes res = new InMotionPXVialDetectionAdjRes();
            res.error = initPXVialDetectionAdj(rackPos);
            if (res.error.isSet())
            {
                return res;
            }

            // The save step does not check the connection itself; it relies on the init step
            // having done so.
            return (savePXVialDetectionAdj());
        }

        public InMotionError resetPXVialDetectionAdj()
        {
            return resetPXVialDetectionAdj(true);
        }

        private InMotionError resetPXVialDetectionAdj(bool resetMech)
        {
            // Delegates to resetPXAdj for the LiftPositionPXVialScan motor, with homing controlled
            // by resetMech.
            return resetPXAdj((uint)EInMotionMotorType.eInMotionMotorType_LiftPositionPXVialScan, resetMech);
        }

        /// <summary>
        /// Prepares the vial detection adjustment: checks for a PX board, homes, moves tower A to
        /// the rack position, and then raises the lift to the vial detect position.
        /// </summary>
        private InMotionError initPXVialDetectionAdj(uint rackPos)
        {
            InMotionError res = new InMotionError();

            if (!connectionstate.connected)
            {
                res.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            try
            {
                if (!isPXTypeDetected())
                {
                    res.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType,
                          EInMotionErrorSource.eInMotionErrorSource_HwConfig,
                          EInMotionErrorDetail.eInMotionErrorDetail_DetectPXFunctionBoard);

                    return res;
                }

                if (!isRackDriveAvailable()) // Backup - shouldn't normally happen
                {
                    // Without a rack drive the requested position is ignored and position 1 is
                    // used instead.
                    rackPos = 1;
                }

                res = resetMechanics();
                if (res.isSet())
                {
                    return res;
                }

                res = manOpBeakerPos(rackPos, EInMotionTower.eInMotionTower_TowerA, true, 0);
                if (res.isSet())
                {
                    return res;
                }

                // drive lift up high above rack slot height for secure, collision free retrieval of test vial
                moveTowerToRelPositionAndCheck(EInMotionTower.eInMotionTower_TowerA,
                 EModernTimes_LiftPositionId.eModernTimes_LiftPositionPX_VialDetect, DEFAULT_TIMEOUT_XYZ, ref res);

                if (res.isSet())
                {
                    return res;
                }
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                res.handleException(e.Message);
                e.finalize();
            }

            return res;
        }

        /// <summary>
        /// Reads tower A's lift position as the vial detection value, checks it, saves it to the
        /// LiftPositionPXVialScan motor, and homes.
        /// </summary>
        private InMotionPXVialDetectionAdjRes savePXVialDetectionAdj()
        {
            InMotionPXVialDetectionAdjRes res = new InMotionPXVialDetectionAdjRes();

            try
            {
                int absPos = 0;
                if (adjInDmm)
                {
                    // P19-3777 12240
                    absPos = (int)getLiftPosDMM(EInMotionTower.eInMotionTower_TowerA);
                }
                else
                {
                    absPos = getAbsPosition((uint)EInMotionTower.eInMotionTower_TowerA);
                }
                // In the adjInDmm case this field holds the DMM reading, despite its name, and
                // that reading is what gets range-checked and saved.
                res.absPositionSteps = absPos;

                res.error = checkLimitsPXVialDetectionAdj(res.absPositionSteps);
                if (res.error.isSet())
                {
                    return res;
                }

                res.error = saveMotorAdjustment((uint)EInMotionMotorType.eInMotionMotorType_LiftPositionPXVialScan, res.absPositionSteps);

                if (res.error.isSet())
                {
                    return res;
                }

                res.error = resetMechanics();

                if (!res.error.isSet())
                {
                    res.success = true;
                }
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                res.error.handleException(e.Message);
                e.finalize();
            }

            return res;
        }

        /// <summary>
        /// The vial sensor must read 0 before the range is checked; any other reading returns
        /// immediately as an unexpected beaker detection.
        /// </summary>
        private InMotionError checkLimitsPXVialDetectionAdj(int absPos)
        {
            InMotionError res = new InMotionError();

            try
            {
                if (getSensorValue(EModernTimes_SensorStateTest.VialSensor) != 0)
                {
                    res.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue,
                        EInMotionErrorSource.eInMotionErrorSource_PXVialDetection,
                        EInMotionErrorDetail.eInMotionErrorDetail_BeakerDetectedUnexpectedly_PXVialSensor);
                    return res;
                }

                // The range is inclusive: a position equal to either bound passes.
                if (absPos > TOL.maxPXVialDetectPosSteps || absPos < TOL.minPXVialDetectPosSteps)
                {
                    res.setError(EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue,
                        "PX Vial Detection",
                        "Adjustment Value: " + absPos.ToString() + " (Limit: "
                        + TOL.minPXVialDetectPosSteps.ToString() + " ... "
                        + TOL.maxPXVialDetectPosSteps.ToString() + ")");
                }
            }
            catch (DeviceAdapter.CDeviceAdapterException e)
            {
                res.handleException(e.Message);
                e.finalize();
            }

            return res;
        }
    }//end_of_class InMotionService
} //end_of_namespace inMotionService
