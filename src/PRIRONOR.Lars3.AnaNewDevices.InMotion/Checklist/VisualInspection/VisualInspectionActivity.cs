/*
 * Visual-inspection checklist for InMotion devices that tailors the item list to the detected
 * hardware, then writes a record and a customer report entry. The constructor derives board
 * presence from the device-info exclusion list and keeps the model name. OnReset loads the full
 * item list from the injected IInspectionList. Checklist keeps the first five items as they are
 * and, from index 5 on, keeps or drops each item by board and model, relabelling the kept ones
 * from F) onward. CreateRecord chains the base record with the customer report entry, which ends
 * with a comments table built from the remark.
 */
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Checklist.Inspection;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.VisualInspection
{
    public class VisualInspectionActivity : InMotionChecklistBaseActivity
    {

        #region VisualInspectionActivity


        private readonly bool _hasKfBoard;
        private readonly bool _hasPxBoard;
        private readonly string _modelName;
        private readonly IInspectionList _stepsList;

        private IEnumerable<IChecklistItem> _items;

        /// <summary>
        /// Positions in the item list from IInspectionList; they must match its order, with
        /// HousingArm the first device-specific item and RinsingStation the last.
        /// </summary>
        private const int HousingArm = 5;
        private const int SampleRack = 10;
        private const int SamplingPosition = 11;
        private const int ProtectiveCover = 13;
        private const int VialSeal = 14;
        private const int OvenVialCompartment = 15;
        private const int NeedleUnit = 16;
        private const int TitrationHead = 17;
        private const int DryingUnit = 18;
        private const int RinsingStation = 19;

        public override string Name
        {
            get { return InMotionText.VisualInspectionTitle; }
        }

        protected override string NameOnReport
        {
            get { return InMotionText.VisualChecksTitle; }
        }

        public override string Remark
        {
            [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "See CR_091555.")]
            get { return base.Remark; }
            set
            {
                // Same character rule as the preparation step: a remark containing any of these
                // characters is rejected with ArgumentException.
                if (value.IndexOfAny(@"\/:*?'""|&<>".ToCharArray()) != -1)
                {
                    throw new ArgumentException(Text.NotAllowedCharacters);
                }
                base.Remark = value;
            }
        }
        public VisualInspectionActivity(IRecordService recordService, IInspectionList stepsList, ICore core)
            : base(ChecklistActivityState.Started, recordService)
        {
            // Device data is read once here; the board flags and model name are fixed for this
            // activity's lifetime.
            _modelName = core.Connection.DeviceIdentification.ModelName;
            _stepsList = stepsList;
            var displayedInstrumentItems = core.Context.DeviceInfoExclusionList.GetDeviceInfoExclusionList();

            // A board counts as present when the exclusion list holds no entry equal to its
            // manual-test title; the PX flag below follows the same rule with the PX pumps title.
            _hasKfBoard = displayedInstrumentItems.Find(x => x.Equals(InMotionText.KfSpecificTestsManualTitle)) != InMotionText.KfSpecificTestsManualTitle;
            _hasPxBoard = displayedInstrumentItems.Find(x => x.Equals(InMotionText.PxPumpsManualTestTitle)) != InMotionText.PxPumpsManualTestTitle;
        }

        public override IEnumerable<IChecklistItem> Checklist
        {
            get
            {
                var userCheckItems = new List<ChecklistItem>();

                var j = 0;
                // Fifteen labels for at most fifteen device-specific items; kept items take them
                // in order, so the labels have no gaps when items are dropped.
                var indexes = new[]
                {
                    "F)",
                    "G)",
                    "H)",
                    "I)",
                    "J)",
                    "K)",
                    "L)",
                    "M)",
                    "N)",
                    "O)",
                    "P)",
                    "Q)",
                    "R)",
                    "S)",
                    "T)"
                };

                // Needs OnReset to have run, since _items is set there. Example: with no KF or PX
                // board and a model name without Flex or One, the loop keeps HousingArm F),
                // RubberFeet G), TightScrews H), PowerButton I), StatusLed J), SampleRack K),
                // PeripheralsWithTubes L) and TitrationHead M), eight items.
                for (var i = HousingArm; i < _items.Count(); i++)
                {
                    switch (i)
                    {
                        case HousingArm:
                            // continue skips to the next index without adding the item, because
                            // inside a switch it applies to the enclosing for loop.
                            if (_hasKfBoard || _hasPxBoard || _modelName.Contains("Flex")) continue;
                            userCheckItems.Add(AddChecklistItem(indexes, ref j, i));
                            break;
                        case SampleRack:
                            // SampleRack and SamplingPosition exclude each other: a PX board on a
                            // model whose name contains One shows the sampling position instead of
                            // the rack.
                            if (_hasPxBoard && _modelName.Contains("One")) continue;
                            userCheckItems.Add(AddChecklistItem(indexes, ref j, i));
                            break;
                        case SamplingPosition:
                            if (!_hasPxBoard || !_modelName.Contains("One")) continue;
                            userCheckItems.Add(AddChecklistItem(indexes, ref j, i));
                            break;
                        case ProtectiveCover:
                        case VialSeal:
                        case NeedleUnit:
                        case DryingUnit:
                            // These four parts appear only when a KF or PX board is present.
                            if (!_hasKfBoard && !_hasPxBoard) continue;
                            userCheckItems.Add(AddChecklistItem(indexes, ref j, i));
                            break;
                        case OvenVialCompartment:
                            if (!_hasKfBoard) continue;
                            userCheckItems.Add(AddChecklistItem(indexes, ref j, i));
                            break;
                        case TitrationHead:
                            // The titration head appears only when neither board is present.
                            if (_hasKfBoard || (_hasPxBoard)) continue;
                            userCheckItems.Add(AddChecklistItem(indexes, ref j, i));
                            break;
                        case RinsingStation:
                            if (!_hasPxBoard) continue;
                            userCheckItems.Add(AddChecklistItem(indexes, ref j, i));
                            break;
                        default:
                            userCheckItems.Add(AddChecklistItem(indexes, ref j, i));
                            break;
                    }
                }

                // New item objects are built on each access; the first five keep their original
                // labels.
                return _items.Take(HousingArm).Concat(userCheckItems);
            }
        }

        /// <summary>
        /// Copies the identifier, text key and options of the item at position i under the next
        /// free label, then advances the shared counter.
        /// </summary>
        private ChecklistItem AddChecklistItem(IReadOnlyList<string> indexes, ref int indexCounter, int i)
        {
            var checklistItem = new ChecklistItem(indexes[indexCounter], _items.ElementAt(i).Identifier, _items.ElementAt(i).TextKey,
                _items.ElementAt(i).Options);
            indexCounter++;
            return checklistItem;
        }

        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get
            {
                return _stepsList.CreateOptions();
            }
        }

        protected override void OnReset()
        {
            // Checklist reads _items, so it is loaded before the base reset runs.
            _items = _stepsList.Checklist;
            base.OnReset();
        }

        protected override void CreateRecord()
        {
            // Record first, then the customer report entry, which is still subject to the base
            // checks on the flag and the result.
            base.CreateRecord();

            CreateCustomerReportEntry();
        }

        protected override string TableHeaderOneText
        {
            get { return InMotionText.Check; }
        }

        protected override ICustomerReportItem AddComments()
        {
            // Single-column comments table; an empty or null remark is shown as the N/A text.
            var table = TableBuilder.createTable("Comments", "", InMotionText.Comments);

            TableBuilder.addDataRowToTable(table, "", "", String.IsNullOrEmpty(Remark) ? Text.NA : Remark);
            return table;
        }

        #endregion
    }
}
