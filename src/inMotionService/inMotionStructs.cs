/*
 * Defines the result, statistics and event containers that service routines fill and return, along
 * with enum helpers that produce display text. Most result classes start in a failed state:
 * success is false, there is a fresh InMotionError, and values are NaN or -999 placeholders. Their
 * setters are internal, so only this assembly fills them, and a checkOverallResult method combines
 * the error flag with each measured item into one success flag. SingleTestResult is the building
 * block: assigning its value immediately re-checks it against inclusive min/max limits, and the
 * pump, leak and heating results aggregate these checks. ExtensionMethods converts enum values to
 * strings, either from DescriptionAttribute or from fixed switch tables, and sorts rack types by
 * RFID presence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CInMotionServiceDLL;
using System.Reflection;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Collections;
using System.ComponentModel;


namespace inMotionService
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Returns the DescriptionAttribute text of the member whose name equals value.ToString(),
        /// or an empty string when that member has no such attribute. For a combination of flags,
        /// ToString yields a comma-joined name, GetMember finds no member and the result is also
        /// empty. The typed overloads below are chosen only when the static type is that exact
        /// enum; code that holds a plain Enum, such as ToList, always reaches this version.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("myEnum");
            }

            var enumType = value.GetType();

            var memberInfo = enumType.GetMember(value.ToString());
            if (memberInfo != null && memberInfo.Length > 0)
            {
                var attrs = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs != null && attrs.Count() > 0)
                {
                    return ((DescriptionAttribute)attrs.ElementAt(0)).Description;
                }
            }

            return "";
        }

        /// <summary>
        /// Builds a non-generic list of KeyValuePair&lt;Enum, string&gt; that pairs each value with
        /// its attribute description, in the order returned by Enum.GetValues (sorted by underlying
        /// value). A type that is not an enum makes Enum.GetValues throw ArgumentException. Because
        /// the loop variable is typed Enum, descriptions come from the attribute-based overload,
        /// never from the switch tables.
        /// </summary>
        public static IList ToList(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("myType");
            }

            ArrayList list = new ArrayList();
            Array enumValues = Enum.GetValues(type);

            foreach (Enum value in enumValues)
            {
                list.Add(new KeyValuePair<Enum, string>(value, value.GetDescription()));
            }

            return list;
        }
        
        /// <summary>
        /// Fixed display names. KF_250 and KF_250_Pro appear as "KF Flex" and "KF Pro", and any
        /// value without a case here gives "Unknown".
        /// </summary>
        public static string GetDescription(this EModernTimes_DeviceType value)
        {
            switch (value)
            {
                case EModernTimes_DeviceType.Untypified:
                    return "Untypified";
                case EModernTimes_DeviceType.Test:
                    return "Test";
                case EModernTimes_DeviceType.Flex:
                    return "Flex";
                case EModernTimes_DeviceType.Pro:
                    return "Pro";
                case EModernTimes_DeviceType.Max:
                    return "Max";
                case EModernTimes_DeviceType.KF_250:
                    return "KF Flex";
                case EModernTimes_DeviceType.KF_250_Pro:
                    return "KF Pro";
                case EModernTimes_DeviceType.KF_420:
                    return "KF 420";
                case EModernTimes_DeviceType.GT_250:
                    return "GT 250";
                case EModernTimes_DeviceType.PX_Single:
                    return "PX One";
                case EModernTimes_DeviceType.PX_250:
                    return "PX Pro";
                case EModernTimes_DeviceType.PX_250H:
                    return "PX Heat";
                case EModernTimes_DeviceType.PX_420:
                    return "PX Max";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Display names that include volume and sample count. The None type shows as "Untypified",
        /// and any value without a case shows as "Unknown".
        /// </summary>
        public static string GetDescription(this EModernTimes_RackType value)
        {
            switch (value)
            {
                case EModernTimes_RackType.eModernTimes_RackType_None:
                    return "Untypified";
                case EModernTimes_RackType.eModernTimes_Rack_3_34_100mL:
                    return "Pro 100 ml (34 Samples)";
                case EModernTimes_RackType.eModernTimes_Rack_4_69_80mL:
                    return "Pro 80 ml (69 Samples)";
                case EModernTimes_RackType.eModernTimes_Rack_1_18_100mL:
                    return "Flex 100 ml (18 Samples)";
                case EModernTimes_RackType.eModernTimes_RackMax_3_55_100mL:
                    return "Max 100 ml (55 Samples)";
                case EModernTimes_RackType.eModernTimes_Rack_1_11_250mL:
                    return "Flex 250 ml (11 Samples)";
                case EModernTimes_RackType.eModernTimes_Rack_1_15_180mL:
                    return "Flex 180 ml (15 Samples)";
                case EModernTimes_RackType.eModernTimes_Rack_1_27_80mL:
                    return "Flex 80 ml (27 Samples)";
                case EModernTimes_RackType.eModernTimes_Rack_1_50_25mL:
                    return "Flex 25 ml (50 Samples)";
                case EModernTimes_RackType.eModernTimes_Rack_2_23_180mL:
                    return "Pro 180 ml (23 Samples)";
                case EModernTimes_RackType.eModernTimes_Rack_5_182_25mL:
                    return "Pro 25 ml (182 Samples)";
                case EModernTimes_RackType.eModernTimes_RackMax_2_24_250mL:
                    return "Max 250 ml (24 Samples)";
                case EModernTimes_RackType.eModernTimes_RackMax_2_43_180mL:
                    return "Max 180 ml (43 Samples)";
                case EModernTimes_RackType.eModernTimes_RackMax_4_113_80mL:
                    return "Max 80 ml (113 Samples)";
                case EModernTimes_RackType.eModernTimes_RackMax_6_303_25mL:
                    return "Max 25 ml (303 Samples)";
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_5mL:
                    return "KF 5 ml (26 Samples)";
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL:
                    return "KF 10 ml (24 Samples)";
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_20mL:
                    return "KF 20 ml (20 Samples)";
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL_6pos:
                    return "KF Six 10 ml";
                case EModernTimes_RackType.eModernTimes_RackSegment_100mL_250mL:
                    return "Segment Rack";
                case EModernTimes_RackType.eModernTimes_Water_Rack_1_18_100mL:
                    return "Flex Waterbath 100 ml (18 Samples)";
                case EModernTimes_RackType.eModernTimes_Water_Rack_2_29_100mL:
                    return "Pro Waterbath 100 ml (29 Samples)";
                case EModernTimes_RackType.eModernTimes_Water_Rack_3_61_80mL:
                    return "Pro Waterbath 80 ml (61 Samples)";
                case EModernTimes_RackType.eModernTimes_PX_Rack_250_46:
                    return "PX Pro 12 ml (46 Samples)";
                case EModernTimes_RackType.eModernTimes_PX_Rack_250_36:
                    return "PX Pro 18 ml (36 Samples)";
                case EModernTimes_RackType.eModernTimes_PX_Rack_250_22:
                    return "PX Pro 18 ml (22 Samples)";
                case EModernTimes_RackType.eModernTimes_PX_Rack_420_72:
                    return "PX Max 18 ml (72 Samples)";
                case EModernTimes_RackType.eModernTimes_PX_Rack_420_92:
                    return "PX Max 12 ml (92 Samples)";
                case EModernTimes_RackType.eModernTimes_PX_Rack_Single:
                    return "PX One";
                case EModernTimes_RackType.eModernTimes_PX_Rack_420_60:
                    return "PX Max Custom (60 Samples)";
                case EModernTimes_RackType.eModernTimes_PX_Rack_420_32:
                    return "PX Max Custom (32 Samples)";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Delegates to InMotionError.convertInMotionErrorSourceToString, so this overload has no
        /// switch of its own.
        /// </summary>
        public static string GetDescription(this EInMotionErrorSource value)
        {
            return InMotionError.convertInMotionErrorSourceToString(value);
        }
        /// <summary>
        /// Lists the rack types reported as having no RFID: the four KF compact racks, the three PX
        /// 250 racks and the PX single rack. Every other value, including None and values not named
        /// here, is treated as having one.
        /// </summary>
        public static bool HasRfid(this EModernTimes_RackType rackType) {
            bool hasRfid;
            switch (rackType) {
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_5mL:
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL:
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_20mL:
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL_6pos:
                case EModernTimes_RackType.eModernTimes_PX_Rack_250_46:
                case EModernTimes_RackType.eModernTimes_PX_Rack_250_36:
                case EModernTimes_RackType.eModernTimes_PX_Rack_250_22:
                case EModernTimes_RackType.eModernTimes_PX_Rack_Single:
                    hasRfid = false;
                    break;
                default:
                    hasRfid = true;
                    break;
            }

            return hasRfid;
        }
        // Duplicate Method of HasRfid with different name for easier understanding
        // of the feature
        public static bool IsRackSize250(this EModernTimes_RackType rackType) {
            // True for exactly the eight rack types HasRfid reports as untagged, so the KF compact
            // racks and the PX single rack count as size 250 too.
            return !HasRfid(rackType);
        }
    }

    /// <summary>
    /// Holds one measured value with inclusive limits. success is recomputed only by the check
    /// methods and the value setter, so changing a limit leaves success unchanged until the next
    /// check.
    /// </summary>
    public class SingleTestResult
    {
        bool _success;
        double _value;
        double _minLimit;
        double _maxLimit;

        public bool success
        {
            get { return _success; }
            private set { _success = value; } //made this private because it should not be set from outside!
        }

        public double value
        {
            get { return _value; }
            // Assigning value runs isInRange at once, so limits must be set before the value;
            // otherwise success is computed against the old or NaN limits.
            internal set { _value = value; isInRange(); }
        }

        public double minLimit
        {
            get { return _minLimit; }
            internal set { _minLimit = value; }
        }

        public double maxLimit
        {
            get { return _maxLimit; }
            internal set { _maxLimit = value; }
        }

        /// <summary>
        /// With NaN limits every comparison is false, so isInRange fails for any value until both
        /// limits are set; a value of 3000 against a NaN minimum gives false.
        /// </summary>
        public SingleTestResult()
        {
            _success = false;
            _value = Double.NaN;
            _minLimit = Double.NaN;
            _maxLimit = Double.NaN;
        }
        public SingleTestResult(double minLimit, double maxLimit)
        {
            _minLimit = minLimit;
            _maxLimit = maxLimit;
            _success = false;
            _value = Double.NaN;
        }

        /// <summary>
        /// Inclusive at both ends: with limits 2000 and 5000, the values 2000 and 5000 pass and
        /// 1999 fails. A NaN value or a NaN limit fails.
        /// </summary>
        public Boolean isInRange()
        {
            _success = (_value >= _minLimit) && (_value <= _maxLimit);
            return _success;
        }

        /// <summary>
        /// Overwrites success with a one-sided check. A later value assignment reruns isInRange and
        /// replaces this outcome, so call it after the value has been set.
        /// </summary>
        public Boolean isAboveOrEqualToMin()
        {
            _success = (_value >= _minLimit);
            return _success;
        }
        public Boolean isBelowOrEqualToMax()
        {
            _success = (_value <= _maxLimit);
            return _success;
        }

        /// <summary>
        /// Marks the result failed and sets the value to NaN without touching the limits; it writes
        /// the fields directly, so isInRange does not run.
        /// </summary>
        internal void setError()
        {
            _success = false;
            _value = Double.NaN;
        }

    }

    /// <summary>
    /// Collects device counters. Each counter and valve count stays at -999 until it is filled.
    /// </summary>
    public class InMotionPXStats
    {
        
        private InMotionError _error;

        private Dictionary<EInMotionPXPump, InMotionPXPumpStats> _pxPumpStats;
        private Dictionary<EInMotionPXValve, int> _pxValveStats;

        private const int INVALID_VALUE_INT = -999;

        public int operatingHours { get; internal set; }
        public int nrOfLiftCycles { get; internal set; }
        public int nrOfArmCycles { get; internal set; }
        public int nrOfRackMovements { get; internal set; }

        public InMotionError error
        {
            get { return _error; }
            // Null assignments are ignored here and in the dictionary setters, so error and both
            // dictionaries stay non-null after construction.
            internal set { if (value != null)_error = value; }
        }
        public Dictionary<EInMotionPXPump, InMotionPXPumpStats> pxPumpStats
        {
            get { return _pxPumpStats; }
            internal set { if (value != null)_pxPumpStats = value; }
        }
        public Dictionary<EInMotionPXValve, int> pxValveStats
        {
            get { return _pxValveStats; }
            internal set { if (value != null) _pxValveStats = value; }
        }

        /// <summary>
        /// Creates one entry for each defined EInMotionPXPump and EInMotionPXValve value, so a
        /// lookup by any defined member finds a key. Pump entries are new InMotionPXPumpStats
        /// objects, and valve counts start at -999.
        /// </summary>
        public InMotionPXStats()
        {
            error = new InMotionError();

            operatingHours = INVALID_VALUE_INT;
            nrOfLiftCycles = INVALID_VALUE_INT;
            nrOfArmCycles = INVALID_VALUE_INT;
            nrOfRackMovements = INVALID_VALUE_INT;

            pxPumpStats = new Dictionary<EInMotionPXPump, InMotionPXPumpStats>();
            pxValveStats = new Dictionary<EInMotionPXValve, int>();

            foreach( EInMotionPXPump st in Enum.GetValues(typeof(EInMotionPXPump)))
            {
                pxPumpStats.Add(st, new InMotionPXPumpStats());
            }
            foreach (EInMotionPXValve val in Enum.GetValues(typeof(EInMotionPXValve)))
            {
                pxValveStats.Add(val, INVALID_VALUE_INT);
            }

        }
    }

    public class InMotionPXFillPumpResults
    {
        private Boolean _success;
        private InMotionError _error;

        public SingleTestResult initialPressure { get; internal set; }
        public SingleTestResult builtUpPressure { get; internal set; }
        public SingleTestResult finalPressure { get; internal set; }
        public SingleTestResult pressureLeakage { get; internal set; }
        public SingleTestResult releasedPressure_sampleValve1 { get; internal set; }
        public SingleTestResult rebuiltPressure { get; internal set; }
        public SingleTestResult releasedPressure_sampleValve2 { get; internal set; }

        public bool success
        {
            get { return _success; }
            internal set { _success = value; }
        }

        public InMotionError error
        {
            get { return _error; }
            internal set { if (value != null) _error = value; }
        }
        public InMotionPXFillPumpResults()
        {
            success = false;

            error = new InMotionError();
            initialPressure = new SingleTestResult();
            builtUpPressure = new SingleTestResult();
            finalPressure = new SingleTestResult();
            pressureLeakage = new SingleTestResult();
            releasedPressure_sampleValve1 = new SingleTestResult();
            rebuiltPressure = new SingleTestResult();
            releasedPressure_sampleValve2 = new SingleTestResult();
        }

        /// <summary>
        /// Reruns isInRange on each measurement, which also refreshes that item's own success, and
        /// combines the results with the absence of an error; finalPressure is not part of this
        /// check. Evaluation stops at the first failing term, so items after it keep their previous
        /// success flag.
        /// </summary>
        internal Boolean checkOverallResult()
        {
            success = (!error.isSet()) &&
            (initialPressure.isInRange()) &&
            (builtUpPressure.isInRange()) &&
            (pressureLeakage.isInRange()) &&
            (releasedPressure_sampleValve1.isInRange()) &&
            (rebuiltPressure.isInRange()) &&
            (releasedPressure_sampleValve2.isInRange());

            return success;
        }
    }

    public class InMotionPXValveState
    {
        IDictionary<EInMotionPXValve, Boolean> _state;
        private InMotionError _error;

        public InMotionError error
        {
            get { return _error; }
            internal set { if (value != null) _error = value; }
        }

        public IDictionary<EInMotionPXValve, Boolean> state
        {
            get { return _state; }
            internal set { if (value != null) _state = value; }
        }

        /// <summary>
        /// Gives every defined valve an entry set to false, so the dictionary always has a key for
        /// each enum member at the start.
        /// </summary>
        public InMotionPXValveState()
        {
            error = new InMotionError();
            state = new Dictionary<EInMotionPXValve, Boolean>();

            foreach (EInMotionPXValve val in Enum.GetValues(typeof(EInMotionPXValve)))
            {
                state.Add(val, false);
            }
        }
    }

    public class InMotionPXHeatingResults
    {
        public Boolean success { get; internal set; }
        public InMotionError error { get; internal set; }
        public Single pxTemp { get; internal set; }
        public Single pxTargetTemp { get; internal set; }
        public SingleTestResult tempDiff { get; internal set; }
        public SingleTestResult heatingRate { get; internal set; }

        // taking some values for calculation of the heating rate
        internal DateTime pxHeatingStartTime { get; set; }
        internal DateTime pxHeatingEndTime { get; set; }
        internal Single pxHeatingStartTemp { get; set; }
        internal Single pxHeatingEndTemp { get; set; }

        public InMotionPXHeatingResults()
        {
            success = false;
            error = new InMotionError();
            pxTemp = Single.NaN;
            pxTargetTemp = Single.NaN;
            pxHeatingStartTemp = Single.NaN;
            pxHeatingEndTemp = Single.NaN;
            pxHeatingStartTime = new DateTime();
            pxHeatingEndTime = new DateTime();
            tempDiff = new SingleTestResult();
            heatingRate = new SingleTestResult();
        }
        internal void setError(InMotionError err)
        {
            success = false;
            error = err;
        }

        /// <summary>
        /// Reads the success flags left by the last value assignment or check on tempDiff and
        /// heatingRate instead of evaluating them again. calcTempDiff and calcPXHeatingRate must
        /// therefore run after the limits are set and before this call.
        /// </summary>
        internal Boolean checkOverallResult()
        {
            Boolean res = true;
            if(!tempDiff.success || !heatingRate.success || error.isSet())
            {
                res = false;
            }
            success = res;

            return success;
        }

        /// <summary>
        /// Converts the start and end samples into a rate per minute. For example, 30 to 90 over
        /// 300 s gives 60 / 300 = 0.2 per second, times 60 = 12. Each assignment to value reruns
        /// isInRange, so the final success reflects the per-minute figure. Equal start and end
        /// times, including the two default DateTime values, make the duration zero, and the float
        /// division then gives infinity or NaN, which fails any finite range.
        /// </summary>
        internal Double calcPXHeatingRate()
        {
            Single duration = (Single)((pxHeatingEndTime - pxHeatingStartTime).TotalSeconds);

            heatingRate.value = (pxHeatingEndTemp - pxHeatingStartTemp) / duration;
            heatingRate.value *= 60;

            return heatingRate.value;
        }

        /// <summary>
        /// Signed difference of measured minus target, so 89.4 against 90 gives about -0.6. If
        /// either temperature is still NaN the result is NaN and the range check fails.
        /// </summary>
        internal Double calcTempDiff()
        {
            tempDiff.value = pxTemp - pxTargetTemp;

            return tempDiff.value;
        }
    }

    public class InMotionPXSafetyCoverResults
    {
        public Boolean success { get; internal set; }
        public InMotionError error { get; internal set; }

        // Results
        public Boolean safetyCoverRemoved { get; internal set; }
        public Boolean safetyCoverAttached { get; internal set; }


        Boolean statusLed { get; set; }
        Boolean statusLedInfoReceived { get; set; }


        public InMotionPXSafetyCoverResults()
        {
            success = false;
            error = new InMotionError();

            safetyCoverRemoved = false;
            safetyCoverAttached = false;

            statusLed = false;
            statusLedInfoReceived = false;
        }
        /// <summary>
        /// Passes only when the cover was seen both removed and attached and no error is set; the
        /// status LED properties have no part in the outcome.
        /// </summary>
        internal Boolean checkOverallResult()
        {
            Boolean res = true;
            if (!safetyCoverRemoved || !safetyCoverAttached || error.isSet())
            {
                res = false;
            }
            success = res;
            return success;
        }
    }


    public class InMotionPXVialDetectionResults
    {
        public Boolean success { get; internal set; }
        public InMotionError error { get; internal set; }


        public Boolean pxVialDetectionSensor_pos0 { get; internal set; }
        public Boolean pxVialDetectionSensor_pos1 { get; internal set; }
        public Boolean classicBeakerDetectionSensor_pos0 { get; internal set; }
        public Boolean classicBeakerDetectionSensor_pos1 { get; internal set; }
        public Boolean emptyPosition { get; internal set; }

        public InMotionPXVialDetectionResults()
        {
            success = false;
            pxVialDetectionSensor_pos0 = false;
            pxVialDetectionSensor_pos1 = false;
            classicBeakerDetectionSensor_pos0 = false;
            classicBeakerDetectionSensor_pos1 = false;
            emptyPosition = false;

            error = new InMotionError();
        }

        /// <summary>
        /// Succeeds only when no error is set and all five flags are true: both vial sensor
        /// positions, both beaker sensor positions and the empty position.
        /// </summary>
        public Boolean checkOverallResult()
        {
            if ((!error.isSet()) &&
                (pxVialDetectionSensor_pos0) &&
                (classicBeakerDetectionSensor_pos0) &&
                (pxVialDetectionSensor_pos1) &&
                (classicBeakerDetectionSensor_pos1) &&
                (emptyPosition))
            {
                success = true;
            }
            else
            {
                success = false;
            }
            return success;
        }

    }

    public class InMotionPXPressureLeakageResults
    {
        public Boolean success { get; internal set; }
        public InMotionError error { get; internal set; }

        public SingleTestResult initialPressure { get; internal set; }
        public SingleTestResult builtUpPressure { get; internal set; }
        public SingleTestResult finalPressure { get; internal set; }
        public SingleTestResult pressureLeakage { get; internal set; }

        public SingleTestResult releasedPressure { get; internal set; }

        public InMotionPXPressureLeakageResults()
        {
            success = false;
            error = new InMotionError();

            initialPressure = new SingleTestResult();
            builtUpPressure = new SingleTestResult();
            finalPressure = new SingleTestResult();
            pressureLeakage = new SingleTestResult();

            releasedPressure = new SingleTestResult();
        }
        /// <summary>
        /// Uses the same scheme as the fill pump check, with one released pressure. finalPressure
        /// is left out here as well, and evaluation stops at the first failing term.
        /// </summary>
        internal Boolean checkOverallResult()
        {
            success = (!error.isSet()) &&
            (initialPressure.isInRange()) &&
            (builtUpPressure.isInRange()) &&
            (pressureLeakage.isInRange()) &&
            (releasedPressure.isInRange());

            return success;
        }
    }

    public class InMotionZAutoAdjustmentResults
    {
        public bool success { get; internal set; }
        public Boolean beakerDetection { get; internal set; }
        public InMotionError error { get; internal set; }

        public int[] calValuesTowerA { get; internal set; }
        public int[] calValuesTowerB { get; internal set; }
        public int[] absPositionsTowerA { get; internal set; }
        public int[] absPositionsTowerB { get; internal set; }

        public int calValueZ1 { get; internal set; }
        public int calValueZ2 { get; internal set; }
        public int defaultSamplePos { get; internal set; }

        /// <summary>
        /// Each tower array holds four zero-filled entries, and the scalar calibration values and
        /// the default sample position also start at 0.
        /// </summary>
        public InMotionZAutoAdjustmentResults()
        {
            success = false;
            beakerDetection = false;
            error = new InMotionError();

            calValuesTowerA = new int[4];
            calValuesTowerB = new int[4];
            absPositionsTowerA = new int[4];
            absPositionsTowerB = new int[4];
            calValueZ1 = 0;
            calValueZ2 = 0;
            defaultSamplePos = 0;
        }
        /// <summary>
        /// Marks failure and stores err; the arrays and calibration values keep whatever they
        /// already held.
        /// </summary>
        internal void setError(InMotionError err)
        {
            success = false;
            error = err;
        }
    }

    public class InMotionRinsingStationAdjRes
    {
        public bool success { get; internal set; }
        public InMotionError error { get; internal set; }

        public Int32 adjValue { get; internal set; }
        public Int32 absPosition { get; internal set; }
        public Int32 defaultPosition { get; internal set; }

        private const int INVALID_VALUE_INT = -999;

        public InMotionRinsingStationAdjRes()
        {
            success = false;
            error = new InMotionError();

            adjValue = INVALID_VALUE_INT;
            absPosition = INVALID_VALUE_INT;
            defaultPosition = INVALID_VALUE_INT;
        }

        /// <summary>
        /// True once defaultPosition holds anything above -999; adjValue and absPosition play no
        /// part in the test.
        /// </summary>
        public Boolean isAdjInitialized()
        {
            return (defaultPosition > INVALID_VALUE_INT);
        }
    }

    public class InMotionPXRotationAdjRes
    {
        public bool success { get; internal set; }
        public InMotionError error { get; internal set; }

        public Int32 rotateOffsetSteps { get; internal set; }    // new offset to be saved/used
        public Int32 rotateOffsetAbsPosSteps { get; internal set; }  // absolute position of rotate stepper motor offset / new value in steps
        public Int32 defaultRotatePosSteps { get; internal set; }    // absolute position of rotate stepper motor offset / original value in steps


        public Int32 rotateOffsetFromHomeSteps { get; internal set; }    // new offset to be saved/used
        public Int32 rotateAbsPosFromHomeSteps { get; internal set; }  // absolute position of rotate stepper motor offset / new value in steps
        public Int32 defaultRotatePosFromHomeSteps { get; internal set; }    // absolute position of rotate stepper motor offset / original value in steps
        public Int32 tempAbsPosSteps { get; internal set; }
        public EInMotionDeviceFamily deviceFamily { get; internal set; }

        private const int INVALID_VALUE_INT = -999;

        /// <summary>
        /// tempAbsPosSteps is not assigned here and so starts at 0, unlike the other step fields,
        /// which start at -999.
        /// </summary>
        public InMotionPXRotationAdjRes()
        {
            success = false;
            error = new InMotionError();

            rotateOffsetSteps = INVALID_VALUE_INT;
            rotateOffsetAbsPosSteps = INVALID_VALUE_INT;
            defaultRotatePosSteps = INVALID_VALUE_INT;

            rotateOffsetFromHomeSteps = INVALID_VALUE_INT;
            rotateAbsPosFromHomeSteps = INVALID_VALUE_INT;
            defaultRotatePosFromHomeSteps = INVALID_VALUE_INT;
            deviceFamily = EInMotionDeviceFamily.Undefined;
        }

        /// <summary>
        /// Requires both a default from-home position above -999 and a device family other than
        /// Undefined; the other offset fields are not examined.
        /// </summary>
        public Boolean isAdjInitialized()
        {
            return (defaultRotatePosFromHomeSteps > INVALID_VALUE_INT) && (deviceFamily != EInMotionDeviceFamily.Undefined);
        }
    }

    public class InMotionPXVialDetectionAdjRes
    {
        public bool success { get; internal set; }
        public InMotionError error { get; internal set; }

        public Int32 absPositionSteps { get; internal set; }

        private const int INVALID_VALUE_INT = -999;

        public InMotionPXVialDetectionAdjRes()
        {
            success = false;
            error = new InMotionError();

            absPositionSteps = INVALID_VALUE_INT;
        }
    }

    public class InMotionPXPressureEventArgs : EventArgs
    {
        public Single[] pressure { get; set; }

        /// <summary>
        /// Because of params, a call with no arguments stores an empty array, several floats are
        /// packed into a new array, and an array passed directly is stored as that same reference.
        /// </summary>
        public InMotionPXPressureEventArgs(params Single[] pressure)
        {
            this.pressure = pressure;
        }
    }

    public class InMotionPXLeakTestFinishedEventArgs : EventArgs
    {
        public UInt32 result { get; set; }
        public UInt32 state { get; set; }
        public UInt32 pressureReached_mbar { get; set; }
        public UInt32 pressureResult_mbar { get; set; }

        public InMotionPXLeakTestFinishedEventArgs(UInt32 result, UInt32 state, UInt32 pressureReached_mbar, UInt32 pressureResult_mbar)
        {
            this.result = result;
            this.state = state;
            this.pressureReached_mbar = pressureReached_mbar;
            this.pressureResult_mbar = pressureResult_mbar;
        }
    }


}
