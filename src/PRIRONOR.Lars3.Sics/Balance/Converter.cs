using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.MinWeigh;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Converts between the numeric ids of SICS replies and arguments and the weighing enums. The
    /// environment, value release, readability and auto zero ids are those of M02, M29, M23 and
    /// M03; a unit id is its position in the unit list of the balance (0 = g, 1 = kg ...), and a
    /// unit bitset has bit n set for unit id n.
    /// </summary>
    public static class Converter
    {
        private const int HighestUnitId = 20;

        private static readonly WeighingMode[] WeighingModes =
        {
            WeighingMode.NormalWeighing, WeighingMode.DynamicWeighing, WeighingMode.Dosing, WeighingMode.CheckWeighing, WeighingMode.FixedFilter
        };

        private static readonly EnvironmentMode[] EnvironmentModes =
        {
            EnvironmentMode.NormalEnvironment, EnvironmentMode.Vibrating, EnvironmentMode.Windy, EnvironmentMode.Unstable, EnvironmentMode.Stable
        };

        private static readonly ValueRelease[] ValueReleases =
        {
            ValueRelease.Quick, ValueRelease.Fast, ValueRelease.Medium, ValueRelease.Strict, ValueRelease.VeryStrict
        };

        private static readonly Readability[] Readabilities =
        {
            Readability.P1, Readability.P2, Readability.P3, Readability.P5, Readability.P10,
            Readability.P20, Readability.P30, Readability.P50, Readability.P100, Readability.P200
        };

        public static WeighingMode WeighingModeFromId(int id)
        {
            return FromId(WeighingModes, id);
        }

        public static int IdFromWeighingMode(WeighingMode weighingMode)
        {
            return IdOf(WeighingModes, weighingMode);
        }

        public static EnvironmentMode EnvironmentalConditionFromId(int id)
        {
            return FromId(EnvironmentModes, id);
        }

        public static int IdFromEnvironmentalCondition(EnvironmentMode environmentMode)
        {
            // Standard is the default of a new weighing setting: the normal environment.
            return environmentMode == EnvironmentMode.Standard ? 0 : IdOf(EnvironmentModes, environmentMode);
        }

        public static ValueRelease WeighingValueReleaseFromId(int id)
        {
            return FromId(ValueReleases, id);
        }

        public static int IdFromWeighingValueRelease(ValueRelease valueRelease)
        {
            // ReliablyAndFast is the default of a new weighing setting: the medium value release.
            return valueRelease == ValueRelease.ReliablyAndFast ? 2 : IdOf(ValueReleases, valueRelease);
        }

        public static Readability ReadabilityFromId(int id)
        {
            return FromId(Readabilities, id);
        }

        public static int IdFromReadability(Readability readability)
        {
            return IdOf(Readabilities, readability);
        }

        public static AutoZero AutoZeroStateFromId(int id)
        {
            switch (id)
            {
                case 0:
                    return AutoZero.Off;
                case 1:
                    return AutoZero.On;
                default:
                    throw new ArgumentOutOfRangeException(nameof(id), id, null);
            }
        }

        public static int IdFromAutoZeroState(AutoZero autoZero)
        {
            return autoZero == AutoZero.On ? 1 : 0;
        }

        /// <summary>
        /// The min weigh type ids are the values of the enum.
        /// </summary>
        public static MinWeighType MinWeighTypeFromId(int id)
        {
            return (MinWeighType)id;
        }

        public static int IdFromMinWeighType(MinWeighType minWeighType)
        {
            return (int)minWeighType;
        }

        public static Unit UnitFromId(int id)
        {
            var unit = id.IntToUnit();
            if (unit == Unit.Unsupported)
            {
                throw new ArgumentOutOfRangeException(nameof(id), id, null);
            }

            return unit;
        }

        public static int IdFromUnit(Unit unit)
        {
            for (int id = 0; id <= HighestUnitId; id++)
            {
                if (id.IntToUnit() == unit)
                {
                    return id;
                }
            }

            throw new ArgumentOutOfRangeException(nameof(unit), unit, null);
        }

        public static IEnumerable<Unit> UnitsFromBitset(uint bitset)
        {
            var units = new List<Unit>();
            for (int id = 0; id <= HighestUnitId; id++)
            {
                if ((bitset & (1u << id)) != 0)
                {
                    units.Add(id.IntToUnit());
                }
            }

            return units;
        }

        public static uint BitsetFromUnits(IEnumerable<Unit> units)
        {
            uint bitset = 0;
            if (units != null)
            {
                foreach (var unit in units)
                {
                    bitset |= 1u << IdFromUnit(unit);
                }
            }

            return bitset;
        }

        private static T FromId<T>(T[] values, int id)
        {
            if (id < 0 || id >= values.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(id), id, null);
            }

            return values[id];
        }

        private static int IdOf<T>(T[] values, T value)
        {
            int id = Array.IndexOf(values, value);
            if (id < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }

            return id;
        }
    }
}
