using System;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.History;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Which list of the balance an adjustment record comes from.
    /// </summary>
    public enum AdjustmentMode
    {
        Service,
        User,
        Normal
    }

    /// <summary>
    /// What an adjustment record adjusted.
    /// </summary>
    public enum AdjustmentType
    {
        Unknown,
        ZeroPoint,
        CalibrationPoint,
        LinearityPoint,
        TareZero,
        TareLoad,
        TareToleranceMin,
        TareToleranceMax,
        TareNominalWeight,
        TareDeltaValue,
        TareMinWeight,
        BldgZero,
        BldgZeroBacklight,
        BldgZeroInternal,
        BldgLinear,
        BldgLinearBacklight,
        BldgLinearInternal,
        BldgLinearShield,
        BldgLinearTemperatureGradient,
        BldgIndTemperatureGradient,
        SenSinglePoint,
        SenMultiplePoints,
        SenKilogramComparison,
        SenKiloPoundComparison,
        SenSinglePointZero,
        SenMultiplePointsZero,
        SenZeroDoesntMatchConversionRate,
        BilShorterAutoZero,
        BilAutoZeroInterval,
        BilAutoZeroRange,
        SenKCompTemperatureRange,
        SenKCompFilter,
        SenKCompAmplifier,
        SenKCompAnalogToDigitalConverter,
        SenKCompPCBTemperatureRange,
        SenKCompTreeMatrix,
        External,
        FlexCal,
        ExtCalPointDependent,
        ExtCalPointIndependent,
        ExtCalLinear,
        ExtCalLinearTwoPoint,
        ExtCalLinearTwoPointThreeWeights,
        ExtCalLinearThreePoint,
        FlexCalPointDependent,
        External_LimitedView,
        FlexCalPointDependent_LimitedView,
        ExtCalPointIndependent_LimitedView,
        ExtCalLinear_LimitedView,
        CalFromGravity,
        ExtCalLinearTwoPointThreeWeights_LimitedView,
        ExtCalLinearThreePoint_LimitedView,
        ExtCalLinearTwoPoint_LimitedView,
        FlexCalServicePoint,
        FlexCalPointNotDetectable
    }

    /// <summary>
    /// What started an adjustment.
    /// </summary>
    public enum AdjustmentTrigger
    {
        Operator,
        Interval,
        Temperature,
        InternalRequest,
        Power,
        NetworkCommand,
        Manual,
        Automatic,
        Timer,
        TimerAuto,
        Sics,
        AutomaticAfterStartup
    }

    /// <summary>
    /// One record of the adjustment history of a balance.
    /// </summary>
    public class AdjustmentHistoryItem : IHistoryItem
    {
        public string Name => Type.ToString();

        public DateTime Timestamp { get; set; }

        public AdjustmentMode Mode { get; set; }

        public AdjustmentType Type { get; set; }

        public AdjustmentTrigger Trigger { get; set; }

        public double TemperatureOne { get; set; }

        public double TemperatureTwo { get; set; }

        public Weight ReferenceWeight { get; set; }

        /// <summary>
        /// Deviation found by the adjustment.
        /// </summary>
        public decimal Deviation { get; set; }

        public WeighingMode WeighingMode { get; set; }

        public EnvironmentMode EnvironmentMode { get; set; }

        public ValueRelease ValueRelease { get; set; }

        public AutoZero AutoZero { get; set; }

        public string ServiceTechnicianName { get; set; }

        public InclinationState InclinationState { get; set; }
    }
}
