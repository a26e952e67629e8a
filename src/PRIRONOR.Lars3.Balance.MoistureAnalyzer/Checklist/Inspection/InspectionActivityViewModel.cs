/*
 * Extends the shared inspection view model with two checklists, visual and internal, read from the
 * activity. It also adds check-all actions that tick one chosen option on every editable item of a
 * list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Prism.Commands;

using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Checklist.Inspection
{
	public class InspectionActivityViewModel
        : global::PRIRONOR.Lars3.Balance.Checklist.Inspection.InspectionActivityViewModel
	{
        public DelegateCommand<IChecklistItemOption> VisualInspectionCheckAllCommand { get; }
        public DelegateCommand<IChecklistItemOption> InternalInspectionCheckAllCommand { get; }

        /// <summary>
        /// An empty property name means all properties changed, so both cases make the check-all
        /// commands re-query whether they can run.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ("State" == e.PropertyName || string.Empty == e.PropertyName)
            {
                VisualInspectionCheckAllCommand.RaiseCanExecuteChanged();
                InternalInspectionCheckAllCommand.RaiseCanExecuteChanged();
            }
        }

        public IEnumerable<IChecklistItem> VisualInspectionChecklist
        {
            get
            {
                // Activity must be an InspectionActivity, or this cast throws.
                return ((InspectionActivity)Activity).VisualInspectionChecklist;
            }
        }

        public IEnumerable<IChecklistItem> InternalInspectionChecklist
        {
            get
            {
                return ((InspectionActivity)Activity).InternalInspectionChecklist;
            }
        }

        /// <summary>
        /// Matches by option Name, so an option taken from any item works; for example, passing a
        /// "Balance:ChecklistResultPass" option ticks Pass on every editable item. Single throws if
        /// an item has no option, or several options, with that name. Items that are not editable
        /// keep their choices.
        /// </summary>
        public void VisualInspectionCheckAll(IChecklistItemOption option)
        {
            foreach (var item in VisualInspectionChecklist)
            {
                if (item.IsEditable)
                    item.Options.Single(o => o.Name == option.Name).IsChecked = true;
            }
        }

        public void InternalInspectionCheckAll(IChecklistItemOption option)
        {
            foreach (var item in InternalInspectionChecklist)
            {
                if (item.IsEditable)
                    item.Options.Single(o => o.Name == option.Name).IsChecked = true;
            }
        }
    }
}
