/*
 * Presents the home screen's instrument and adjustment data by reading fields of the activity's
 * TigrisBalanceState and turning them into display strings and ItemStatus values. Per-item
 * statuses combine with BalanceModelStatus and CellIdStatus from the base view model into
 * InstrumentStatus, and the adjustment statuses combine into AdjustmentStatus. Any Inconsistent
 * item makes an aggregate Inconsistent, Unknown needs every item to be Unknown, and anything else
 * is Ok. Adjustment getters tolerate a missing state or AdjustmentInfo by returning null or
 * Unknown, while several instrument getters dereference the state directly and need it to be set.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
   public class HomeActivityViewModel : Home.HomeActivityViewModel
   {
      /// <summary>
      /// Typed as this namespace's HomeActivity so its TigrisBalanceState property is reachable.
      /// </summary>
      private readonly HomeActivity _activity;

      /// <summary>
      /// Passes activity and core to the base and keeps the activity for the state lookups below.
      /// </summary>
      public HomeActivityViewModel(HomeActivity activity, ICore core)
         : base(activity, core)
      {
         _activity = activity;
      }

      #region InstrumentState

      /// <summary>
      /// Returns the present bridge model
      /// </summary>
      public string BridgeModel { get { return _activity.TigrisBalanceState.BridgeModelDesignation; } }

      /// <summary>
      /// Returns the status of the bridge model
      /// </summary>
      public ItemStatus BridgeModelStatus { get { return ItemStatus.Ok; } }

      /// <summary>
      /// Returns the present terminal model
      /// </summary>
      public string TerminalModel { get { return _activity.TigrisBalanceState.TerminalModelDesignation; } }

      /// <summary>
      /// Returns the status of the terminal model
      /// </summary>
      public ItemStatus TerminalModelStatus { get { return _activity.TigrisBalanceState.TerminalModelIsOk ? ItemStatus.Ok : ItemStatus.Inconsistent; } }

      /// <summary>
      /// Returns the present bridge TDNR
      /// </summary>
      public string BridgeTdnr { get { return _activity.TigrisBalanceState.BridgeTdnr?.ToString(); } }

      /// <summary>
      /// Returns the status of the bridge TDNR
      /// </summary>
      public ItemStatus BridgeTdnrStatus { get { return _activity.TigrisBalanceState.BridgeTdnrIsValid ? ItemStatus.Ok : ItemStatus.Inconsistent; } }

      /// <summary>
      /// Returns the present terminal TDNR
      /// </summary>
      public string TerminalTdnr { get { return _activity.TigrisBalanceState.TerminalTdnr?.ToString(); } }

      /// <summary>
      /// Returns the status of the terminal TDNR
      /// </summary>
      public ItemStatus TerminalTdnrStatus { get { return _activity.TigrisBalanceState.TerminalTdnr != null && _activity.TigrisBalanceState.TerminalTdnr.IsValidProductTdnr ? ItemStatus.Ok : ItemStatus.Inconsistent; } }

      /// <summary>
      /// Returns the present serial number
      /// </summary>
      public string BridgeSerialNumber { get { return _activity.TigrisBalanceState.BridgeSerialNumber; } }

      /// <summary>
      /// Returns the status of the bridge serial number
      /// </summary>
      public ItemStatus BridgeSerialNumberStatus { get { return _activity.TigrisBalanceState != null && _activity.TigrisBalanceState.BridgeSerialNumberIsOk ? ItemStatus.Ok : ItemStatus.Inconsistent; } }

      /// <summary>
      /// Returns the present serial number
      /// </summary>
      public string TerminalSerialNumber { get { return _activity.TigrisBalanceState.TerminalSerialNumber; } }

      /// <summary>
      /// Returns the status of the terminal serial number
      /// </summary>
      public ItemStatus TerminalSerialNumberStatus { get { return string.IsNullOrEmpty(_activity.TigrisBalanceState.TerminalSerialNumber) ? ItemStatus.Inconsistent : ItemStatus.Ok; } }

      /// <summary>
      /// Null when the state is missing or holds no date.
      /// </summary>
      public System.DateTime? NextBatteryChangeDate { get { return _activity.TigrisBalanceState?.NextBatteryChangeDate; } }

      /// <summary>
      /// Passes the state's object through; null when no state is set.
      /// </summary>
      public WeighingSetting WeighingSetting { get { return _activity.TigrisBalanceState?.WeighingSetting; } }

      /// <summary>
      /// Null when no state is set or the state has no counters.
      /// </summary>
      public IEnumerable<ApplicationActivationCounter> ApplicationActivationCounters { get { return _activity.TigrisBalanceState?.ApplicationActivationCounters; } }

      /// <summary>
      /// True for any non-null collection, including an empty one.
      /// </summary>
      public bool HasApplicationActivationCounters { get { return _activity.TigrisBalanceState?.ApplicationActivationCounters != null; } }

      /// <summary>
      /// With no AdjustmentInfo the chain yields null, and null != Unknown is true, so this returns
      /// true; only an explicit Unknown standard calibration gives false.
      /// </summary>
      public bool HasStandardAdjustment => _activity.TigrisBalanceState?.AdjustmentInfo?.StandardCalibration != AdjustmentState.Unknown;

      /// <summary>
      /// Translates the lock value only when it has one; a missing state or a lock without a value
      /// gives null instead of translated text.
      /// </summary>
      public string ServiceMenuProtection => _activity.TigrisBalanceState?.ServiceMenuLock.HasValue == true ? LocalizationManager.Translate(EnumToTranslatableKey.GetKey(_activity.TigrisBalanceState?.ServiceMenuLock)) : null;

      /// <summary>
      /// These three read the state without a null check, so they require TigrisBalanceState to be
      /// set.
      /// </summary>
      public string BridgeSoftwareVersion { get { return _activity.TigrisBalanceState.BridgeSoftwareVersion; } }

      public string TerminalSoftwareVersion { get { return _activity.TigrisBalanceState.TerminalSoftwareVersion; } }

      public string OptionSoftwareVersion { get { return _activity.TigrisBalanceState.OptionSoftwareVersion; } }

      /// <summary>
      /// Visibility of the option version row follows the state's availability flag.
      /// </summary>
      public bool IsOptionSoftwareVersionVisible { get { return _activity.TigrisBalanceState.OptionSoftwareVersionIsAvailable; } }

      /// <summary>
      /// Overridable aggregate of eight item statuses, two of them (BalanceModelStatus,
      /// CellIdStatus) coming from the base view model.
      /// </summary>
      public virtual ItemStatus InstrumentStatus
      {
         get
         {
            // One Inconsistent item decides the result; for example, an empty terminal serial
            // number alone makes the whole instrument Inconsistent.
            if (BalanceModelStatus == ItemStatus.Inconsistent ||
               BridgeModelStatus == ItemStatus.Inconsistent ||
               TerminalModelStatus == ItemStatus.Inconsistent ||
               BridgeTdnrStatus == ItemStatus.Inconsistent ||
               TerminalTdnrStatus == ItemStatus.Inconsistent ||
               CellIdStatus == ItemStatus.Inconsistent ||
               BridgeSerialNumberStatus == ItemStatus.Inconsistent ||
               TerminalSerialNumberStatus == ItemStatus.Inconsistent)
            {
               return ItemStatus.Inconsistent;
            }

            // Unknown only when all eight items are Unknown at the same time.
            if (BalanceModelStatus == ItemStatus.Unknown &&
               BridgeModelStatus == ItemStatus.Unknown &&
               TerminalModelStatus == ItemStatus.Unknown &&
               BridgeTdnrStatus == ItemStatus.Unknown &&
               TerminalTdnrStatus == ItemStatus.Unknown &&
               CellIdStatus == ItemStatus.Unknown &&
               BridgeSerialNumberStatus == ItemStatus.Unknown &&
               TerminalSerialNumberStatus == ItemStatus.Unknown)
            {
               return ItemStatus.Unknown;
            }

            // A mix of Ok and Unknown with no Inconsistent item reports Ok.
            return ItemStatus.Ok;
         }
      }
      #endregion

      #region Adjustment
      /// <summary>
      /// Aggregates production linearization and standard, production and user calibration with the
      /// same rules as InstrumentStatus; UserLinearizationStatus takes no part.
      /// </summary>
      public ItemStatus AdjustmentStatus
      {
         get
         {
            if (ProductionLinearizationStatus == ItemStatus.Inconsistent ||
               StandardCalibrationStatus == ItemStatus.Inconsistent ||
               ProductionCalibrationStatus == ItemStatus.Inconsistent ||
                 UserCalibrationStatus == ItemStatus.Inconsistent)
            {
               return ItemStatus.Inconsistent;
            }

            // With no AdjustmentInfo all four statuses are Unknown, so the result is Unknown.
            if (ProductionLinearizationStatus == ItemStatus.Unknown &&
               StandardCalibrationStatus == ItemStatus.Unknown &&
               ProductionCalibrationStatus == ItemStatus.Unknown &&
                 UserCalibrationStatus == ItemStatus.Unknown)
            {
               return ItemStatus.Unknown;
            }

            return ItemStatus.Ok;
         }
      }

      /// <summary>
      /// Returns the present production linearization
      /// </summary>
      public string ProductionLinearization
      {
         get
         {
            // Null-conditional, so a missing state and a missing AdjustmentInfo both lead to the
            // null result.
            var adjustment = _activity.TigrisBalanceState?.AdjustmentInfo;
            if (adjustment == null)
               return null;
            // Turning the state into text is left to the base helper AdjustmentStateToString.
            return AdjustmentStateToString(adjustment.ProductionLinearization);
         }
      }

      public ItemStatus ProductionLinearizationStatus
      {
         get
         {
            // A missing state or AdjustmentInfo gives Unknown; otherwise the base helper
            // AdjustmentStateToItemStatus maps the state.
            var adjustment = _activity.TigrisBalanceState?.AdjustmentInfo;
            if (adjustment == null)
               return ItemStatus.Unknown;
            return AdjustmentStateToItemStatus(adjustment.ProductionLinearization);
         }
      }

      /// <summary>
      /// Returns the present standard calibration
      /// </summary>
      public string StandardCalibration
      {
         get
         {
            var adjustment = _activity.TigrisBalanceState?.AdjustmentInfo;
            if (adjustment == null)
               return null;
            // Same pattern as ProductionLinearization, reading the StandardCalibration field
            // instead.
            return AdjustmentStateToString(adjustment.StandardCalibration);
         }
      }

      public ItemStatus StandardCalibrationStatus
      {
         get
         {
            var adjustment = _activity.TigrisBalanceState?.AdjustmentInfo;
            if (adjustment == null)
               return ItemStatus.Unknown;
            // Feeds both AdjustmentStatus and, through the standard calibration field,
            // HasStandardAdjustment.
            return AdjustmentStateToItemStatus(adjustment.StandardCalibration);
         }
      }

      /// <summary>
      /// Returns the present production calibration
      /// </summary>
      public string ProductionCalibration
      {
         get
         {
            var adjustment = _activity.TigrisBalanceState?.AdjustmentInfo;
            if (adjustment == null)
               return null;
            // Null when no adjustment data exists, else the text of ProductionCalibration.
            return AdjustmentStateToString(adjustment.ProductionCalibration);
         }
      }

      public ItemStatus ProductionCalibrationStatus
      {
         get
         {
            var adjustment = _activity.TigrisBalanceState?.AdjustmentInfo;
            if (adjustment == null)
               return ItemStatus.Unknown;
            // One of the four statuses counted by AdjustmentStatus.
            return AdjustmentStateToItemStatus(adjustment.ProductionCalibration);
         }
      }

      /// <summary>
      /// Returns the present user linearization
      /// </summary>
      public string UserLinearization
      {
         get
         {
            var adjustment = _activity.TigrisBalanceState?.AdjustmentInfo;
            if (adjustment == null)
               return null;
            // Text of the user linearization, null when no adjustment data exists.
            return AdjustmentStateToString(adjustment.UserLinearization);
         }
      }

      /// <summary>
      /// Shown per item, but not counted in AdjustmentStatus.
      /// </summary>
      public ItemStatus UserLinearizationStatus
      {
         get
         {
            var adjustment = _activity.TigrisBalanceState?.AdjustmentInfo;
            if (adjustment == null)
               return ItemStatus.Unknown;
            // Unknown without adjustment data, else the mapped UserLinearization state.
            return AdjustmentStateToItemStatus(adjustment.UserLinearization);
         }
      }

      /// <summary>
      /// Returns the present user calibration
      /// </summary>
      public string UserCalibration
      {
         get
         {
            var adjustment = _activity.TigrisBalanceState?.AdjustmentInfo;
            if (adjustment == null)
               return null;
            // Text of the user calibration, null when no adjustment data exists.
            return AdjustmentStateToString(adjustment.UserCalibration);
         }
      }

      /// <summary>
      /// Feeds AdjustmentStatus together with the three statuses checked before it there.
      /// </summary>
      public ItemStatus UserCalibrationStatus
      {
         get
         {
            var adjustment = _activity.TigrisBalanceState?.AdjustmentInfo;
            if (adjustment == null)
               return ItemStatus.Unknown;
            return AdjustmentStateToItemStatus(adjustment.UserCalibration);
         }
      }
      #endregion
   }
}
