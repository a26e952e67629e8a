/*
 * Runs the InMotion cleaning checklist. It builds a lettered list of cleaning steps, and the
 * middle section depends on which boards the device info exclusion list leaves in. Every step
 * offers Done or N/A. Before finishing, it runs a status test over the InMotion link and refuses
 * to finish with a ConnectorException while the core is not connected; the next attempt that finds
 * the core connected refreshes the connection first. Creating the record also adds a customer
 * report entry, built from the checked options and from the Remark text, which rejects a set of
 * special characters.
 */
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Cleaning
{
    public class CleaningActivity : InMotionChecklistBaseActivity
    {
        #region Fields

        /// <summary>
        /// Null until OnReset runs, which is the only place that assigns it; Checklist returns this
        /// array as it is.
        /// </summary>
        private ChecklistItem[] _items;

        private readonly ICore _core;
        private readonly IInMotionCommunication _inMotionCommunication;
        private readonly bool _hasKfBoard;
        private readonly bool _hasPxBoard;

        /// <summary>
        /// Set when EnsureConnection finds the core not connected; the next call that finds it
        /// connected clears it and calls UpdateConnection once.
        /// </summary>
        private bool _needsConnectionUpdate;

        #endregion

        #region Properties

        public override string Name => Balance.Properties.Text.CleaningTitle;

        public override string Remark
        {
            get => base.Remark;
            set
            {
                // A value containing any of these characters throws ArgumentException with the
                // not-allowed-characters text, and the previous remark stays in place.
                if (value.IndexOfAny(new [] { '\\', '/', ':', '*', '?', '\'', '"', '|', '&', '<', '>' }) != -1)
                {
                    throw new ArgumentException(Balance.Properties.Text.NotAllowedCharacters);
                }

                base.Remark = value;
            }
        }

        public override IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Each access builds a new Done/N/A option pair.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        #endregion

        #region Constructors

        /// <summary>
        /// The activity starts in the Started state. The board flags are read once here and reused
        /// by every later reset.
        /// </summary>
        public CleaningActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication)
            : base(ChecklistActivityState.Started, recordService)
        {
            var deviceInfoExclusionList  = core.Context.DeviceInfoExclusionList.GetDeviceInfoExclusionList();
            // List Find returns the matching entry, or the default when nothing matches. So the
            // flag is true only when the KF title is absent from the exclusion list; the PX flag
            // on the next line follows the same rule.
            _hasKfBoard  = deviceInfoExclusionList.Find(x => x.Equals(InMotionText.KfSpecificTestsManualTitle)) != InMotionText.KfSpecificTestsManualTitle;
            _hasPxBoard  = deviceInfoExclusionList.Find(x => x.Equals(InMotionText.PxPumpsManualTestTitle)) != InMotionText.PxPumpsManualTestTitle;
            _core = core;
            _inMotionCommunication = inMotionCommunication;
        }

        #endregion

        #region Methods

        private async Task EnsureConnection(CancellationToken cancellationToken)
        {
            try
            {
                // A non-empty error detail disconnects the InMotion link. Failures of the test
                // itself, with either exception type caught below, are ignored and left to the
                // core state check.
                var statusTest = await _inMotionCommunication.RunStatusTestAsync(cancellationToken);
                if (statusTest.errorDetail != string.Empty)
                {
                    await ((InMotionCommunication)_inMotionCommunication).DisconnectAsync(cancellationToken);
                }
            }
            catch (CommandFailedException)
            {
            }
            catch (InvalidOperationException)
            {
            }

            // Finishing is refused while the core is not connected. The flag set here makes the
            // next pass that finds the core connected refresh the connection.
            if (_core.CoreState != CoreState.Connected)
            {
                _needsConnectionUpdate = true;
                throw new ConnectorException();
            }

            if (_needsConnectionUpdate)
            {
                _needsConnectionUpdate = false;
                ((InMotionCommunication)_inMotionCommunication).UpdateConnection();
            }
        }

        public override async Task Finish()
        {
            // If EnsureConnection throws, base.Finish is skipped for this attempt.
            await EnsureConnection(CancellationTokenSource.Token);
            await base.Finish();
        }

        protected override void CreateRecord()
        {
            // The customer report entry is added after the base record has been created.
            base.CreateRecord();
            CreateCustomerReportEntry();
        }

        protected override void OnReset()
        {
            // Steps A to D are the same on every device.
            var itemsGroupA = new List<ChecklistItem>
            {
                new ChecklistItem("A)", "SwitchOffInstrument", "InMotion:SwitchOffInstrument", CreateOptions(), true, null),
                new ChecklistItem("B)", "CleanAllCables", "InMotion:CleanAllCables", CreateOptions(), true, null),
                new ChecklistItem("C)", "CleanCompleteHousing", "InMotion:CleanCompleteHousing", CreateOptions(), true, null),
                new ChecklistItem("D)", "CleanPowerButtonAndStatusLed", "InMotion:CleanPowerButtonAndStatusLed", CreateOptions(), true, null)
            };

            List<ChecklistItem> itemsGroupB;
            string[] lettersAfterGroupB;
            if (_hasKfBoard)
            {
                itemsGroupB = new List<ChecklistItem>
                {
                    new ChecklistItem("E)", "CleanSampleRack", "InMotion:CleanSampleRack", CreateOptions(), true, null),
                    new ChecklistItem("F)", "CleanOvenVialCompartment", "InMotion:CleanOvenVialCompartment", CreateOptions(), true, null),
                    new ChecklistItem("G)", "CleanNeedleUnit", "InMotion:CleanNeedleUnit", CreateOptions(), true, null),
                    new ChecklistItem("H)", "CleanProtectiveCover", "InMotion:CleanProtectiveCover", CreateOptions(), true, null)
                };
                lettersAfterGroupB = new[] { "I)", "J)" };
            }
            else if (_hasPxBoard)
            {
                itemsGroupB = new List<ChecklistItem>
                {
                    _core.Connection.DeviceIdentification.ModelName.Contains("One")
                        ? new ChecklistItem("E)", "CleanSamplingPosition", "InMotion:CleanSamplingPosition", CreateOptions(), true, null) :
                        new ChecklistItem("E)", "CleanSampleRack", "InMotion:CleanSampleRack", CreateOptions(), true, null) ,
                    new ChecklistItem("F)", "CleanNeedleUnit", "InMotion:CleanNeedleUnit", CreateOptions(), true, null),
                    new ChecklistItem("G)", "CleanProtectiveCover", "InMotion:CleanProtectiveCover", CreateOptions(), true, null),
                    new ChecklistItem("H)", "CleanRinsingStation", "InMotion:CleanRinsingStation", CreateOptions(), true, null),
                    new ChecklistItem("I)", "CleanDryingUnit", "InMotion:CleanDryingUnit", CreateOptions(), true, null)
                };
                lettersAfterGroupB = new[] { "J)", "K)" };
            }
            else
            {
                itemsGroupB = new List<ChecklistItem>
                {
                    new ChecklistItem("E)", "CleanSampleRack", "InMotion:CleanSampleRack", CreateOptions(), true, null),
                    new ChecklistItem("F)", "CleanTitrationHead", "InMotion:CleanTitrationHead", CreateOptions(), true, null)
                };
                lettersAfterGroupB = new[] { "G)", "H)" };
            }

            // The last two steps take their letters from the chosen branch, so the lettering runs
            // on without gaps.
            var itemsAfterGroupB = new List<ChecklistItem>
            {
                new ChecklistItem(lettersAfterGroupB[0], "CleanPeripheralsIncludingTubes", "InMotion:CleanPeripheralsIncludingTubes", CreateOptions(), true, null),
                new ChecklistItem(lettersAfterGroupB[1], "SwitchOnInstrumentAndContinue", "InMotion:SwitchOnInstrumentAndContinue", CreateOptions(), true, null),
            };

            // Take(4) keeps all four group A steps. The result replaces the list from any earlier
            // reset before base.OnReset runs.
            _items = itemsGroupA.Take(4).Concat(itemsGroupB).Concat(itemsAfterGroupB).ToArray();
            base.OnReset();
        }

        /// <summary>
        /// Each call creates new option objects, so checking an option on one item leaves every
        /// other item's options untouched. N/A carries the NotAvailable result; Done sets none.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption {Name = "Balance:ChecklistResultDone"},
                new ChecklistItemOption {Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable}
            };
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            // Items without options are skipped. Every other item needs a checked option, because
            // First throws InvalidOperationException when none is checked.
            foreach (var item in Checklist)
            {
                if (!item.Options.Any())
                {
                    continue;
                }

                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = item.TextKey,
                    Value = item.Options.First(option => option.IsChecked).NameKey
                });
            }
        }

        protected override void AppendRemarks(FormattedResult formattedResult)
        {
            // The remark is written as a plain Parameter under the base remarks title, while
            // checklist rows use translatable parameters.
            formattedResult.AppendParameter(new Parameter
            {
                Key = "Base:RemarksTitle",
                Value = Remark
            });
        }

        protected override ICustomerReportItem AddComments()
        {
            // Builds a one-row comments table; a null or empty remark shows the NA text instead.
            var commentsTable = TableBuilder.createTable("Comments", "", InMotionText.Comments);           
            TableBuilder.addDataRowToTable((Table)commentsTable, "", "", string.IsNullOrEmpty(Remark) ? Balance.Properties.Text.NA : Remark);
            return commentsTable;
        }
        #endregion
    }
}
