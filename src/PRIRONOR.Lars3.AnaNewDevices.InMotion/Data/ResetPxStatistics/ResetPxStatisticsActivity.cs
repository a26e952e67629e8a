/*
 * Reads operating counters from the connected device, shows them as rows the user can mark, resets
 * the marked devices and then reloads the list. UpdateContentAsync rebuilds PxDeviceStatistics on
 * activation and after each reset. It adds lift, arm and rack rows only when that hardware reports
 * as available, then one row per pump and per valve. ActResetPxStatisticsState moves to ResetState
 * while ResetStatisticAsync runs and to ResetDoneState when it ends; changing any row after that
 * sends it back to selection. Proceed completes the activity, records the table only after a
 * finished reset, and adds an outcome section to the customer report.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using inMotionService;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.Record;
using Title = PRIRONOR.Lars3.Record.Title;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.ResetPxStatistics
{
    public class ResetPxStatisticsActivity : BaseActivity
    {
        private readonly IInMotionCommunication _inMotionCommunication;
        private readonly ICustomerReportFileHandler _customerReportFileHandler;
        /// <summary>
        /// UpdateContentAsync refills this same instance with Clear and Add rather than assigning a
        /// new collection, so existing bindings see the refreshed rows.
        /// </summary>
        private ObservableCollection<InMotionPxDeviceStatistic> pxDeviceStatistics = new ObservableCollection<InMotionPxDeviceStatistic>();

        private ResetPxStatisticsState _actResetPxStatisticsState;
        private IRecordService _recordService;
        public ObservableCollection<InMotionPxDeviceStatistic> PxDeviceStatistics
        {
            get { return pxDeviceStatistics; }
            set
            {
                pxDeviceStatistics = value;
                RaisePropertyChanged("PxDeviceStatistics");
            }
        }

        /// <summary>
        /// The getter is true when at least one row is marked. The setter writes the same value
        /// into every row's Clear flag.
        /// </summary>
        public bool AllSelected
        {
            get
            {
                return PxDeviceStatistics.Any(o => o.Clear);
            }
            set
            {
                foreach (var pxDeviceStatistic in PxDeviceStatistics)
                {
                    pxDeviceStatistic.Clear = value;
                    RaisePropertyChanged("Clear");
                }
                RaisePropertyChanged("AllSelected");
            }
        }

        public ResetPxStatisticsState ActResetPxStatisticsState
        {
            get { return _actResetPxStatisticsState; }
            set
            {
                _actResetPxStatisticsState = value;
                RaisePropertyChanged("ActResetPxStatisticsState");
            }
        }

        /// <summary>
        /// Any entry here makes CreateCustomerReportEntry report Failed, whatever the current
        /// state.
        /// </summary>
        public ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();
        private InMotionPxDeviceStatistic statisticEntryToReset;

        public ResetPxStatisticsActivity(IInMotionCommunication inMotionCommunication, ICustomerReportFileHandler customerReportFileHandler, IRecordService recordService)
        {
            _inMotionCommunication = inMotionCommunication;
            _customerReportFileHandler = customerReportFileHandler;
            _recordService = recordService;
            // Starts in the selection state; the rows themselves are loaded later, in
            // OnActivateAsync.
            ActResetPxStatisticsState = ResetPxStatisticsState.WaitStatisticSelectionState;
        }

        public InMotionPxDeviceStatistic StatisticEntryToReset
        {
            get { return statisticEntryToReset; }
            set
            {
                statisticEntryToReset = value;
                RaisePropertyChanged("StatisticEntryToReset");
            }
        }

        public override string Name { get { return InMotionText.ResetStatisticsTitle; } }
        /// <summary>
        /// Reloads the device counters each time the activity becomes active.
        /// </summary>
        protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            await UpdateContentAsync();
        }
        /// <summary>
        /// In the selection and error states it only completes. After a finished reset it writes
        /// the record first, then completes. In ResetState the switch does nothing. In every state
        /// the customer report entry is written last, after RaiseCompleted.
        /// </summary>
        public async Task Proceed()
        {
            switch (ActResetPxStatisticsState)
            {
                case ResetPxStatisticsState.WaitStatisticSelectionState:
                case ResetPxStatisticsState.ResetErrorState:
                    {
                        RaiseCompleted();
                        await Task.FromResult(0);
                        break;
                    }
                case ResetPxStatisticsState.ResetDoneState:
                    {
                        CreateRecord();
                        RaiseCompleted();
                        break;
                    }
            }
            CreateCustomerReportEntry();
        }

        /// <summary>
        /// Attached to every row at the end of UpdateContentAsync. A row change after a finished
        /// reset returns to selection, so the done text and the record-on-proceed path stay off
        /// until another reset runs.
        /// </summary>
        void PxDeviceStatisticOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ActResetPxStatisticsState == ResetPxStatisticsState.ResetDoneState)
            {
                ActResetPxStatisticsState = ResetPxStatisticsState.WaitStatisticSelectionState;
            }
            RaisePropertyChanged("PxDeviceStatistics");
        }

        /// <summary>
        /// True while any row is marked; the view model keeps Finish disabled while this holds.
        /// </summary>
        public override bool HasUnsavedData { get { return PxDeviceStatistics.Any(o => o.Clear); } }

        /// <summary>
        /// Builds one record: a results title, then a three-column table with each row's name,
        /// cycles and hours in list order. FinishRecord is outside both try blocks, so it still
        /// runs when building the table or appending the part throws.
        /// </summary>
        private void CreateRecord()
        {
            try
            {
                _recordService.StartRecord(GetType().FullName);
                _recordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
                FormattedResult result = new FormattedResult();
                result.AppendTitle(new Title { Key = "Base:Results" });
                try
                {
                    result.AppendTableHeader(new TableHeaderFixedEqualWidth { Keys = new[] { "InMotion:DeviceName", "InMotion:OperatingCycles", "InMotion:OperatingHours" } });
                    foreach (InMotionPxDeviceStatistic stat in PxDeviceStatistics)
                    {
                        result.AppendTableRow(new TableRowFixedEqualWidth { Values = new[] { stat.DeviceName, stat.OperatingCycles, stat.OperatingHours } });
                    }
                }
                catch (Exception)
                {
                }
                _recordService.AppendPart(result);
            }
            catch
            {
            }
            _recordService.FinishRecord(null);
        }

        /// <summary>
        /// Without a report handler nothing is written and Result stays as it was. Otherwise Result
        /// is Failed if ErrorList has entries, else Passed after a finished reset, else NoInfo. For
        /// example, finishing without a reset and with no errors gives NoInfo.
        /// </summary>
        private void CreateCustomerReportEntry()
        {
            if (_customerReportFileHandler == null)
            {
                return;
            }
            Result = ErrorList.Any() ? ExecutorResult.Failed : ActResetPxStatisticsState == ResetPxStatisticsState.ResetDoneState ? ExecutorResult.Passed : ExecutorResult.NoInfo;

            try
            {
                var section = new Section(InMotionActivity.ResetStatistics.ToString(), InMotionText.ResetStatisticsTitle, Result.ToString());
                _customerReportFileHandler.AddDataToFile(section);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Detaches the row handler, so rows left in the list no longer change this activity's
        /// state.
        /// </summary>
        protected override void OnDeactivate()
        {
            foreach (var statisticEntry in PxDeviceStatistics)
            {
                statisticEntry.PropertyChanged -= PxDeviceStatisticOnPropertyChanged;
            }
            base.OnDeactivate();
        }
        public async Task ResetStatisticAsync()
        {
            ActResetPxStatisticsState = ResetPxStatisticsState.ResetState;
            // The 500 ms pause happens after the state switch and before any device call.
            await Task.Delay(500);
            // Each row is detached before the reload, so the AllSelected = false at the start of
            // UpdateContentAsync changes these old rows without reaching
            // PxDeviceStatisticOnPropertyChanged. Only rows with Clear set go to
            // ResetDeviceStats_PX, one at a time in list order.
            foreach (var statisticEntry in PxDeviceStatistics)
            {
                statisticEntry.PropertyChanged -= PxDeviceStatisticOnPropertyChanged;
                if (statisticEntry.Clear)
                {
                    await _inMotionCommunication.ResetDeviceStats_PX(CancellationTokenSource.Token, statisticEntry.DeviceId);
                }
            }
            await UpdateContentAsync();
            // Set only after the reload, so the done state appears together with the new counters.
            ActResetPxStatisticsState = ResetPxStatisticsState.ResetDoneState;
        }
        /// <summary>
        /// All counters are fetched before the list is cleared, so if one of those calls throws the
        /// old rows stay in place. Lift, arm and rack rows use the fetched counters and show "-"
        /// for hours.
        /// </summary>
        private async Task UpdateContentAsync()
        {
            // Unmarks the current rows before they are discarded.
            AllSelected = false;
            int NrOfArmCycles = await _inMotionCommunication.GetNrOfArmCycles(CancellationTokenSource.Token);
            int NrOfLiftCycles = await _inMotionCommunication.GetNrOfLiftCycles(CancellationTokenSource.Token);
            int NrOfRackMovements = await _inMotionCommunication.GetNrOfRackMovements(CancellationTokenSource.Token);
            InMotionPXStats pxStats = await _inMotionCommunication.GetPxStatistics(CancellationTokenSource.Token);
            PxDeviceStatistics.Clear();
            if (await _inMotionCommunication.IsTowerAvailable(CancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA))
            {
                PxDeviceStatistics.Add(new InMotionPxDeviceStatistic
                {
                    DeviceName = InMotionText.Lift,
                    OperatingCycles = NrOfLiftCycles.ToString(),
                    OperatingHours = "-",
                    Clear = false,
                    DeviceId = EInMotionErrorSource.eInMotionErrorSource_TowerA
                });
            }

            if (await _inMotionCommunication.IsArmAvailable(CancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA))
            {
                PxDeviceStatistics.Add(new InMotionPxDeviceStatistic
                {
                    DeviceName = InMotionText.Arm,
                    OperatingCycles = NrOfArmCycles.ToString(),
                    OperatingHours = "-",
                    Clear = false,
                    DeviceId = EInMotionErrorSource.eInMotionErrorSource_ArmA
                });
            }

            if (await _inMotionCommunication.IsRackDriveAvailable(CancellationTokenSource.Token))
            {
                PxDeviceStatistics.Add(new InMotionPxDeviceStatistic
                {
                    DeviceName = InMotionText.Rack,
                    OperatingCycles = NrOfRackMovements.ToString(),
                    OperatingHours = "-",
                    DeviceId = EInMotionErrorSource.eInMotionErrorSource_Rack
                });
            }

            // One row per pump: starts become the cycle count and pumpOperatingTime divided by
            // 3600 becomes the hours, e.g. 7200 gives 2.
            foreach (KeyValuePair<EInMotionPXPump, InMotionPXPumpStats> stats in pxStats.pxPumpStats)
            {
                PxDeviceStatistics.Add(new InMotionPxDeviceStatistic
                {
                    DeviceName = stats.Key.GetDescription(),
                    OperatingCycles = stats.Value.nrOfPumpStarts.ToString(),
                    OperatingHours = (stats.Value.pumpOperatingTime / 3600).ToString(),
                    Clear = false,
                    DeviceId = InMotionError.getInMotionErrorSource(stats.Key)
                });
            }
            // One row per valve: the dictionary value is the cycle count and hours show "-".
            foreach (KeyValuePair<EInMotionPXValve, int> valve in pxStats.pxValveStats)
            {
                PxDeviceStatistics.Add(new InMotionPxDeviceStatistic
                {
                    DeviceName = valve.Key.GetDescription(),
                    OperatingCycles = valve.Value.ToString(),
                    OperatingHours = "-",
                    Clear = false,
                    DeviceId = InMotionError.getInMotionErrorSource(valve.Key),
                });
            }
            // Handlers are attached only after every row is built, so setting Clear in the
            // initializers raises nothing here.
            foreach (InMotionPxDeviceStatistic inMotionPxDeviceStatistic in PxDeviceStatistics)
            {
                inMotionPxDeviceStatistic.PropertyChanged += PxDeviceStatisticOnPropertyChanged;
            }
        }
    }
}
