using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Record
{
    /// <summary>
    /// Builds the record parts the balance procedures write around an adjustment or test: the
    /// balance status and the adjustment status read at its start and at its end, so that the
    /// service database can compare them.
    /// </summary>
    public static class RecordHelper
    {
        public const string BalanceStatusAtStart = "BalanceStatusAtStart";
        public const string BalanceStatusAtEnd = "BalanceStatusAtEnd";
        public const string AdjustmentStatusAtStart = "AdjustmentStatusAtStart";
        public const string AdjustmentStatusAtEnd = "AdjustmentStatusAtEnd";

        private const string NotReadable = "Balance:NotReadable";

        /// <summary>
        /// The display keys of the entries the status parts hold, added to a record so that the
        /// entries can be shown translated when the record is read.
        /// </summary>
        public static IDictionary<string, string> ConversionDictionary { get; } = new Dictionary<string, string>
        {
            { BalanceStatusAtStart, "Balance:BalanceStatusAtStart" },
            { BalanceStatusAtEnd, "Balance:BalanceStatusAtEnd" },
            { AdjustmentStatusAtStart, "Balance:AdjustmentStatusAtStart" },
            { AdjustmentStatusAtEnd, "Balance:AdjustmentStatusAtEnd" },
            { "BalanceMode", "Balance:BalanceMode" },
            { "InclinationState", "Balance:InclinationState" },
            { "WeighingMode", "Balance:WeighingMode" },
            { "EnvironmentMode", "Balance:EnvironmentMode" },
            { "ValueRelease", "Balance:ValueRelease" },
            { "AutoZero", "Balance:AutoZero" },
            { "Readability", "Balance:Readability" },
            { "ProductionCalibration", "Balance:ProductionCalibration" },
            { "ProductionLinearization", "Balance:ProductionLinearization" },
            { "StandardCalibration", "Balance:StandardCalibration" },
            { "UserCalibration", "Balance:UserCalibration" }
        };

        public static Task<NamedRecordPart> GetBalanceStatusAtStartAsync(IBalance balance, CancellationToken cancellationToken)
        {
            return GetBalanceStatusAsync(BalanceStatusAtStart, balance, cancellationToken);
        }

        public static Task<NamedRecordPart> GetBalanceStatusAtEndAsync(IBalance balance, CancellationToken cancellationToken)
        {
            return GetBalanceStatusAsync(BalanceStatusAtEnd, balance, cancellationToken);
        }

        public static Task<NamedRecordPart> GetAdjustmentStatusAtStartAsync(IBalance balance, CancellationToken cancellationToken)
        {
            return GetAdjustmentStatusAsync(AdjustmentStatusAtStart, balance, cancellationToken);
        }

        public static Task<NamedRecordPart> GetAdjustmentStatusAtEndAsync(IBalance balance, CancellationToken cancellationToken)
        {
            return GetAdjustmentStatusAsync(AdjustmentStatusAtEnd, balance, cancellationToken);
        }

        /// <summary>
        /// The weight in the given unit with its unit text, e.g. "200.0000 g".
        /// </summary>
        public static string FormatWeight(Weight weight, Unit unit)
        {
            if (weight == null)
            {
                throw new ArgumentNullException(nameof(weight));
            }

            return weight.ToString(unit, true, true);
        }

        /// <summary>
        /// Mode, levelling and weighing settings of the balance. A balance that cannot report its
        /// condition gives a part with the mode marked as not readable.
        /// </summary>
        private static async Task<NamedRecordPart> GetBalanceStatusAsync(string name, IBalance balance, CancellationToken cancellationToken)
        {
            if (balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }

            var part = new NamedRecordPart(name);
            var condition = await ReadConditionAsync(balance, cancellationToken);
            if (condition == null)
            {
                part.AddValue("BalanceMode", NotReadable);
                return part;
            }

            part.AddValue("BalanceMode", condition.BalanceMode.ToString());
            part.AddValue("InclinationState", condition.InclinationState.ToString());
            if (condition.WeighingSetting != null)
            {
                part.AddValue("WeighingMode", condition.WeighingSetting.WeighingMode.ToString());
                part.AddValue("EnvironmentMode", condition.WeighingSetting.EnvironmentMode.ToString());
                part.AddValue("ValueRelease", condition.WeighingSetting.ValueRelease.ToString());
                part.AddValue("AutoZero", condition.WeighingSetting.AutoZero.ToString());
                part.AddValue("Readability", condition.WeighingSetting.Readability.ToString());
            }

            return part;
        }

        /// <summary>
        /// The state of each adjustment the balance reports; empty when it reports none.
        /// </summary>
        private static async Task<NamedRecordPart> GetAdjustmentStatusAsync(string name, IBalance balance, CancellationToken cancellationToken)
        {
            if (balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }

            var part = new NamedRecordPart(name);
            var adjustmentInfo = (await ReadConditionAsync(balance, cancellationToken))?.AdjustmentInfo;
            if (adjustmentInfo != null)
            {
                part.AddValue("ProductionCalibration", adjustmentInfo.ProductionCalibration.ToString());
                part.AddValue("ProductionLinearization", adjustmentInfo.ProductionLinearization.ToString());
                part.AddValue("StandardCalibration", adjustmentInfo.StandardCalibration.ToString());
                part.AddValue("UserCalibration", adjustmentInfo.UserCalibration.ToString());
            }

            return part;
        }

        private static async Task<IBalanceCondition> ReadConditionAsync(IBalance balance, CancellationToken cancellationToken)
        {
            try
            {
                return await balance.GetBalanceCondition(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                // The record still gets its part; the entry says the value could not be read.
                return null;
            }
        }
    }
}
