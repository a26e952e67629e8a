/*
 * Turns the injected terminal checklist into numbered single-module checklists for a
 * checklist-only test, and can end the device connection. The constructor passes the checklist to
 * the base class and also keeps it, so that GetInitializedChecklist can read its ChecklistList.
 * Disconnect relies on the inherited Core, DeviceCommunication and CancellationTokenSource.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.ChecklistOnly;
using System.Collections.Generic;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Checklist.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using System.Threading;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Terminal
{
    /// <summary>
    /// Checklist-only terminal test that numbers its items and can disconnect the device.
    /// </summary>
    public abstract class TerminalTestBaseActivity : ChecklistOnlyTestBaseActivity
    {
        /// <summary>
        /// Holds the constructor's checklist as IMultipleBaseChecklist, the type whose
        /// ChecklistList is enumerated when the checklist is built.
        /// </summary>
        private readonly IMultipleBaseChecklist _checklistItems;

        public override string Name => AquariusText.TerminalTitle;
        protected override AquariusTest TestType => AquariusTest.Terminal;
        protected override string SectionId => "TerminalTest";
        protected override string SectionTitle => "";

        public TerminalTestBaseActivity(IFunctionalTestsTerminalList checklist,
            ICore core,
            IDeviceCommunication deviceCommunication,
            IRecordService recordService)
            : base(checklist, core, deviceCommunication, recordService)
        {
            _checklistItems = checklist;
        }

        protected override Task<List<ISingleBaseChecklist>> GetInitializedChecklist(CancellationToken cancellationToken)
        {
            var checklist = new List<ISingleBaseChecklist>();
            // The numbering starts at 1 and follows the order of ChecklistList. It is used as each
            // item's id.
            int i = 1;
            foreach (var checkItem in _checklistItems.ChecklistList)
            {
                // The post-increment uses the current value and then adds one. A source with two
                // groups gives the ids "1" and "2".
                checklist.Add(new SingleModuleChecklist($"{i++}", checkItem, ModuleData, "VisualChecksAndCleaning"));
            }

            // Nothing here is awaited, so the list is returned as a completed task and
            // cancellationToken is never checked.
            return Task.FromResult(checklist);
        }

        public async Task Disconnect()
        {
            // Errors while disconnecting are swallowed, and nothing is done unless the core
            // reports Connected.
            try
            {
                if (Core.CoreState == CoreState.Connected)
                {
                    // Disconnect takes no token, so cancellation comes from the activity's own
                    // token source. A cancellation there ends in the empty catch.
                    await DeviceCommunication.DisconnectAsync(CancellationTokenSource.Token);
                }
            }
            catch
            {
            }
        }
    }
}
