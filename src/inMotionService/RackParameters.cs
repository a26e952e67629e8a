using System.Collections.Generic;

namespace inMotionService
{
    /// <summary>
    /// Geometry of the rack types: the beakers of each row (outer row first) and the motor steps at
    /// which the first beaker, the first row and the top of a beaker are reached. Beakers are
    /// numbered from 1 along the outer row, then row by row inwards.
    /// </summary>
    public static class RackParameters
    {
        /// <summary>
        /// Rack steps at beaker 1 without adjustment: the home position of the rack drive.
        /// </summary>
        public const int RACK_ZERO = 178;
        public const int RACK_ZERO_250 = 72;

        /// <summary>
        /// Arm steps at the outer row without adjustment (Pro and Max arm).
        /// </summary>
        public const int ARM_ROW_ONE_PRO = 2000;
        public const int ARM_ROW_ONE_MAX = 2400;

        /// <summary>
        /// Lowest lift position in steps, and lift steps per tenth of a millimetre of beaker height.
        /// </summary>
        public const int LIFT_BOTTOM = 6000;
        public const int LIFT_BOTTOM_KF_PX = 1600;
        public const int LIFT_STEPS_PER_DMM = 2;

        /// <summary>
        /// Beakers per row of one rack type.
        /// </summary>
        public class RackParameter
        {
            public int[] numberOfBeakers;

            public RackParameter(params int[] numberOfBeakers)
            {
                this.numberOfBeakers = numberOfBeakers;
            }
        }

        private static readonly Dictionary<EModernTimes_RackType, int[]> beakersPerRow = new Dictionary<EModernTimes_RackType, int[]>()
        {
            { EModernTimes_RackType.eModernTimes_Rack_1_18_100mL, new[] { 18 } },
            { EModernTimes_RackType.eModernTimes_Rack_1_11_250mL, new[] { 11 } },
            { EModernTimes_RackType.eModernTimes_Rack_1_15_180mL, new[] { 15 } },
            { EModernTimes_RackType.eModernTimes_Rack_1_27_80mL, new[] { 27 } },
            { EModernTimes_RackType.eModernTimes_Rack_1_50_25mL, new[] { 50 } },
            { EModernTimes_RackType.eModernTimes_Rack_3_34_100mL, new[] { 17, 11, 6 } },
            { EModernTimes_RackType.eModernTimes_Rack_2_23_180mL, new[] { 14, 9 } },
            { EModernTimes_RackType.eModernTimes_Rack_4_69_80mL, new[] { 25, 20, 15, 9 } },
            { EModernTimes_RackType.eModernTimes_Rack_5_182_25mL, new[] { 50, 42, 38, 30, 22 } },
            { EModernTimes_RackType.eModernTimes_RackMax_3_55_100mL, new[] { 24, 19, 12 } },
            { EModernTimes_RackType.eModernTimes_RackMax_2_24_250mL, new[] { 15, 9 } },
            { EModernTimes_RackType.eModernTimes_RackMax_2_43_180mL, new[] { 25, 18 } },
            { EModernTimes_RackType.eModernTimes_RackMax_4_113_80mL, new[] { 38, 32, 25, 18 } },
            { EModernTimes_RackType.eModernTimes_RackMax_6_303_25mL, new[] { 70, 62, 55, 48, 40, 28 } },
            { EModernTimes_RackType.eModernTimes_RackSegment_100mL_250mL, new[] { 16 } },
            { EModernTimes_RackType.eModernTimes_Water_Rack_1_18_100mL, new[] { 18 } },
            { EModernTimes_RackType.eModernTimes_Water_Rack_2_29_100mL, new[] { 17, 12 } },
            { EModernTimes_RackType.eModernTimes_Water_Rack_3_61_80mL, new[] { 27, 20, 14 } },
            { EModernTimes_RackType.eModernTimes_KF_Rack_Compact_5mL, new[] { 26 } },
            { EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL, new[] { 24 } },
            { EModernTimes_RackType.eModernTimes_KF_Rack_Compact_20mL, new[] { 20 } },
            { EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL_6pos, new[] { 6 } },
            { EModernTimes_RackType.eModernTimes_PX_Rack_250_46, new[] { 26, 20 } },
            { EModernTimes_RackType.eModernTimes_PX_Rack_250_36, new[] { 20, 16 } },
            { EModernTimes_RackType.eModernTimes_PX_Rack_250_22, new[] { 22 } },
            { EModernTimes_RackType.eModernTimes_PX_Rack_420_72, new[] { 40, 32 } },
            { EModernTimes_RackType.eModernTimes_PX_Rack_420_92, new[] { 50, 42 } },
            { EModernTimes_RackType.eModernTimes_PX_Rack_Single, new[] { 1 } },
            { EModernTimes_RackType.eModernTimes_PX_Rack_420_60, new[] { 34, 26 } },
            { EModernTimes_RackType.eModernTimes_PX_Rack_420_32, new[] { 32 } },
        };

        /// <summary>
        /// Beakers per row; an unknown rack type has no beakers.
        /// </summary>
        public static RackParameter getRackParameter(EModernTimes_RackType rackType, bool towerB, bool aliquotationHead)
        {
            int[] rows;
            if (!beakersPerRow.TryGetValue(rackType, out rows))
            {
                rows = new[] { 0 };
            }
            return new RackParameter((int[])rows.Clone());
        }

        /// <summary>
        /// Number of the last beaker of the outer row, 0 for an unknown rack type.
        /// </summary>
        public static int getLastBeakerOuterRow(EModernTimes_RackType rackType)
        {
            return getRackParameter(rackType, false, false).numberOfBeakers[0];
        }

        /// <summary>
        /// Beaker of the outer row opposite beaker 1. Example: 18 beakers give 10.
        /// </summary>
        public static int get180degreeBeaker(EModernTimes_RackType rackType)
        {
            return getLastBeakerOuterRow(rackType) / 2 + 1;
        }

        public static int getStepsAtBeakerOne(EModernTimes_RackType rackType, bool towerB, bool aliquotationHead, bool rackSize250)
        {
            return rackSize250 ? RACK_ZERO_250 : RACK_ZERO;
        }

        public static int getStepsAtRowOne(EModernTimes_RackType rackType, bool towerB, bool aliquotationHead, bool maxNotPro)
        {
            return maxNotPro ? ARM_ROW_ONE_MAX : ARM_ROW_ONE_PRO;
        }

        /// <summary>
        /// Nominal lift steps at which the top of a beaker is reached. Example: a beaker of 100 mm
        /// (1000 tenths) on a standard rack gives 6000 - 2000 = 4000.
        /// </summary>
        public static int CalcStepsZatBeakerPosition(EModernTimes_RackType rackType, int beakerHeight)
        {
            return getLiftBottom(rackType) - beakerHeight * LIFT_STEPS_PER_DMM;
        }

        private static int getLiftBottom(EModernTimes_RackType rackType)
        {
            switch (rackType)
            {
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_5mL:
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL:
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_20mL:
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL_6pos:
                case EModernTimes_RackType.eModernTimes_PX_Rack_250_46:
                case EModernTimes_RackType.eModernTimes_PX_Rack_250_36:
                case EModernTimes_RackType.eModernTimes_PX_Rack_250_22:
                case EModernTimes_RackType.eModernTimes_PX_Rack_420_72:
                case EModernTimes_RackType.eModernTimes_PX_Rack_420_92:
                case EModernTimes_RackType.eModernTimes_PX_Rack_Single:
                case EModernTimes_RackType.eModernTimes_PX_Rack_420_60:
                case EModernTimes_RackType.eModernTimes_PX_Rack_420_32:
                    return LIFT_BOTTOM_KF_PX;
                default:
                    return LIFT_BOTTOM;
            }
        }
    }
}
