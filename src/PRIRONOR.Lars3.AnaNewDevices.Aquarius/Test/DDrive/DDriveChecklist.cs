using System.Collections.Generic;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDrive
{
    /// <summary>
    /// The burette lock and parking station of a dDrive, checked by hand after its device tests,
    /// with the pass, fail and not applicable choices.
    /// </summary>
    public class DDriveChecklist : IDDriveChecklist
    {
        /// <inheritdoc/>
        public string TitleNameKey => "Aquarius:Instrument";

        /// <inheritdoc/>
        public bool ShowTitle => false;

        /// <summary>
        /// Built once, so the answers given stay with the items.
        /// </summary>
        public IEnumerable<IChecklistItem> Checklist { get; } = new IChecklistItem[]
        {
            new ChecklistItem("A)", "", "Aquarius:BuretteLockHasNoDamage", CreateOptions()),
            new ChecklistItem("B)", "", "Aquarius:BuretteLockMechanismWorks", CreateOptions()),
            new ChecklistItem("C)", "", "Aquarius:BuretteParkingStationHasNoDamage", CreateOptions())
        };

        /// <inheritdoc/>
        public IChecklistItemOption[] Options => CreateOptions();

        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed },
                new ChecklistItemOption { Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed },
                new ChecklistItemOption { Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable }
            };
        }
    }
}
