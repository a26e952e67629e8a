/*
 * Runs the single module variant of the module definition step as a small state machine on top of
 * DefineModulesBaseActivity. After initialization the user first picks one module type. For a
 * terminal, Proceed hands over to the base at once; for any other type it first moves on to module
 * selection. A chosen terminal adds an extra row to the selected modules output and an extra table
 * to the customer report. Changes on the system overview are forwarded as activity property
 * changes, so the view model can re-check its command.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;
using PRIRONOR.Lars3.Record;
using System.Threading.Tasks;
using System.Threading;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using System.Collections.Generic;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules
{
    public abstract class SingleModuleDefineModulesBaseActivity : DefineModulesBaseActivity
    {
        public ISingleModuleSystemOverviewBase SystemOverview { get; }

        private DefineModulesState _state;

        private List<ICustomerReportItem> _customerReportItems = new List<ICustomerReportItem>();

        /// <summary>
        /// Recomputed from the overview on each read, so it follows the current selection.
        /// </summary>
        private bool _isTerminalSelected
        {
            get
            {
                return this.SystemOverview.SelectedModuleType == ModuleType.Terminal;
            }
        }

        public DefineModulesState State
        {
            get
            {
                return this._state;
            }

            protected set
            {
                if (value != this._state)
                {
                    this._state = value;
                    this.RaisePropertyChanged(nameof(this.State));
                }
            }
        }

        public override bool HasUnsavedData
        {
            // Choosing any module type counts as unsaved data, even if the base reports none.
            get { return this.SystemOverview.SelectedModuleType != ModuleType.None || base.HasUnsavedData; }
        }

        public SingleModuleDefineModulesBaseActivity(ISingleModuleSystemOverviewBase systemOverview, ICore core, IRecordService recordService)
            : base(systemOverview, core, recordService)
        {
            this.SystemOverview = systemOverview;

            systemOverview.PropertyChanged += this.SystemOverview_PropertyChanged;

        }
        private void SystemOverview_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each overview change is raised again as a change on this activity; the view model's
            // handler reacts to any property name, so it re-checks whether Proceed can run, for
            // example right after a module type is picked.
            this.RaisePropertyChanged(nameof(SystemOverview_PropertyChanged));
        }
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // Set only after the base initialization has finished.
            this.State = DefineModulesState.SelectingModuleType;
        }

        public override void Proceed()
        {
            switch (this.State)
            {
                case DefineModulesState.SelectingModuleType:
                    // A terminal skips the module list: with Terminal chosen, the first Proceed
                    // already calls the base Proceed, while any other type needs a second Proceed
                    // from SelectingModules. Other states do nothing.
                    if (this._isTerminalSelected)
                    {
                        base.Proceed();
                    }
                    else
                    {
                        this.State = DefineModulesState.SelectingModules;
                    }

                    break;

                case DefineModulesState.SelectingModules:
                    base.Proceed();
                    break;
            }
        }

        protected override void AppendSelectedModules(FormattedResult formattedResult)
        {
            base.AppendSelectedModules(formattedResult);

            if (this._isTerminalSelected)
            {
                // Columns are model name, serial number, in-system check as OK or Not OK,
                // connection as Yes or No, and DSM presence as Yes or No.
                formattedResult.AppendTableRow(new TableRowFixedEqualWidth { Values = new string[] { this.SystemOverview.TerminalModule.ModelName, this.SystemOverview.TerminalModule.SerialNumber, this.SystemOverview.TerminalModule.IsInSystem ? "OK" : "Not OK", this.SystemOverview.TerminalModule.IsConnected ? "Yes" : "No", this.SystemOverview.TerminalModule.IsInDsm ? "Yes" : "No" } });
                ICustomerReportItem tableIRTransmission = TableBuilder.createTable(ModuleType.Terminal.ToString(), this.SystemOverview.TerminalModule.ModelName, this.SystemOverview.TerminalModule.SerialNumber, this.SystemOverview.TerminalModule.SoftwareVersion);
                // Kept in a field that nothing clears, so each call with a terminal selected adds
                // another table; GetCustomerReportItems returns these only after this method has
                // run.
                this._customerReportItems.Add(tableIRTransmission);
            }
        }
        protected override List<ICustomerReportItem> GetCustomerReportItems()
        {
            List<ICustomerReportItem> customerReportItems = base.GetCustomerReportItems();
            // Terminal tables are placed after the base items.
            customerReportItems.AddRange(this._customerReportItems);
            return customerReportItems;
        }
    }
}
