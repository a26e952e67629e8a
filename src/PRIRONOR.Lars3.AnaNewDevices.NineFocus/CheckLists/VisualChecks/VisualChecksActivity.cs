/*
 * Runs the NineFocus visual checks as a multiple-checklist activity and pairs them with a
 * connect/disconnect control for the instrument core. GetInitializedChecklist turns the groups
 * from four injected checklist providers into SingleChecklist entries, in the order instrument,
 * electrode arm, sensor, instrument parameters. The isCoreStateChanging flag, the CoreStateChanged
 * handler and Control1Command together keep the control disabled while the core moves between
 * Connected and Disconnected. RaiseAllPropertiesChanged lets the view refresh the label and
 * enabled state, and Finish hands the same core to the base ReconnectionAndFinish.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.CheckLists.VisualChecks
{
    public class VisualChecksActivity : MultipleChecklistReportActivity
    {
        #region Private Fields

        private readonly IInstrumentChecksList _instrument;
        private readonly IElectrodeArmChecksList _electrodeArm;
        private readonly ISensorChecksList _sensor;
        private readonly IInstrumentParameterCheckList _instrumentParameter;
        /// <summary>
        /// Its state decides what the control command does, and OnInitializeAsync subscribes to its
        /// CoreStateChanged event.
        /// </summary>
        private ICore _core;

        #endregion Private Fields

        #region Public Properties

        public override string Name => Properties.NineFocusText.VisualChecks;

        #endregion Public Properties

        #region Public Constructors

        public VisualChecksActivity(
            IInstrumentChecksList instrument,
            IElectrodeArmChecksList electrodeArm,
            ISensorChecksList sensor,
            IInstrumentParameterCheckList instrumentParameter,
            IRecordService recordService,
            ICore core)
            : base(instrument, recordService)
        {
            _instrument = instrument;
            _electrodeArm = electrodeArm;
            _sensor = sensor;
            _instrumentParameter = instrumentParameter;
            _core = core;
        }
        #endregion Public Constructors

        #region Protected Methods
        /// <summary>
        /// This flag is true while a connect or disconnect is treated as in progress. It starts
        /// true, so the control stays disabled until OnInitializeAsync, the state handler or
        /// CanControl1Command sees the core settled in Connected or Disconnected.
        /// </summary>
        private bool isCoreStateChanging = true;
        protected override async Task<List<ISingleBaseChecklist>> GetInitializedChecklist(CancellationToken cancellationToken)
        {
            List<ISingleBaseChecklist> multipleCheckList = new List<ISingleBaseChecklist>();

            // The order of these calls sets the order of the entries and their numbering, because
            // each name prefix uses the current list count.
            GenerateSingleCheckListEntries(ref multipleCheckList, _instrument, Properties.NineFocusText.Instrument);
            GenerateSingleCheckListEntries(ref multipleCheckList, _electrodeArm, Properties.NineFocusText.ElectrodeArm);
            GenerateSingleCheckListEntries(ref multipleCheckList, _sensor, Properties.NineFocusText.Sensor);
            GenerateSingleCheckListEntries(ref multipleCheckList, _instrumentParameter, Properties.NineFocusText.InstrumentParameterChecks);

           return await Task.FromResult(multipleCheckList);
        }

        private void GenerateSingleCheckListEntries(ref List<ISingleBaseChecklist> multipleCheckList, IMultipleBaseChecklist _checklistItems, string name)
        {
            // The prefix is the display name plus the list count plus one, and each group then
            // adds its own counter. With name X and three entries already in the list, the groups
            // here are named X41, X42 and so on.
            string name1 = $"{name}{multipleCheckList.Count + 1}";
            int nameCount = 1;
            foreach (IChecklistItems c in _checklistItems.ChecklistList)
            {
                multipleCheckList.Add(
                    new SingleChecklist(
                        $"{name1}{nameCount++}",
                        c,
                        "",
                        "",
                        "",
                        name,
                        true)
                );
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Subscribing before reading CoreState means any change after this point still reaches
            // the handler.
            _core.CoreStateChanged += CoreOnCoreStateChanged;
            if (_core.CoreState == CoreState.Connected || _core.CoreState == CoreState.Disconnected)
            {
                isCoreStateChanging = false;
            }
            await base.OnInitializeAsync(cancellationToken);
        }
        public override Task Finish()
        {
            return base.ReconnectionAndFinish(_core);
        }
        public override Task Control1Command()
        {
            // The command acts only when the core has settled. Connected starts a disconnect and
            // Disconnected starts a reconnect, each run on the thread pool without being awaited,
            // so this method returns at once and the outcome arrives through CoreStateChanged.
            if (isCoreStateChanging == false && _core.CoreState == CoreState.Connected)
            {
                Task.Run(async () =>
                {
                    await _core.DisconnectAsync(CancellationToken.None);
                });
            }
            else if (isCoreStateChanging == false && _core.CoreState == CoreState.Disconnected)
            {
                Task.Run(async () =>
                {
                    await _core.ReconnectAsync(CancellationToken.None);
                });
            }
            // This is set even when neither branch ran, so the control stays disabled until the
            // handler or CanControl1Command sees a settled state again.
            isCoreStateChanging = true;
            RaiseAllPropertiesChanged();

            return Task.CompletedTask;
        }

        private void CoreOnCoreStateChanged(object sender, EventArgs e)
        {
            if (_core.CoreState == CoreState.Connected || _core.CoreState == CoreState.Disconnected)
            {
                isCoreStateChanging = false;
            }
            RaiseAllPropertiesChanged();
        }
        public override bool CanControl1Command()
        {
            if (!isCoreStateChanging)
            {
                return true;
            }
            // Rechecking the core directly lets the control re-enable even if no state-change
            // event cleared the flag. The view is notified so its label refreshes.
            if ((_core.CoreState == CoreState.Connected || _core.CoreState == CoreState.Disconnected ))
            {
                isCoreStateChanging = false;
                RaiseAllPropertiesChanged();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gives the view model the current core state for the context control label.
        /// </summary>
        public CoreState GetCoreCoreState()
        {
            return _core.CoreState;
        }
        #endregion Protected Methods
    }
}
