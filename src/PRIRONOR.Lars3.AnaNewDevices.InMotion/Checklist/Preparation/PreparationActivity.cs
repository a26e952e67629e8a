/*
 * Checklist step that gates preparation on the technician's rights and lists plain to-do items
 * with no pass or fail options. On activation it fetches rights XML for the current technician,
 * looks up UserRightsNode and sets HasNoUserRights. Without rights the base activation is skipped,
 * and Finish completes the step directly. OnReset fills _items, which Checklist exposes. The
 * record helpers write only items that carry options, plus the remark.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using System.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Preparation
{
    public class PreparationActivity : ChecklistActivity
    {
        #region PreparationActivity

        private readonly ICore _core;
        private readonly IArmService _armService;
        /// <summary>
        /// Filled by OnReset; Checklist returns it as is, so it is null before the first reset.
        /// </summary>
        protected ChecklistItem[] _items;

        protected virtual string UserRightsNode
        {
            get { return "DRM/ApplicationSettings/Application/View1/ServiceDocument116"; }
        }

        /// <summary>
        /// Set by OnActivateAsync; read by Finish and by the view model to choose the warning
        /// instruction.
        /// </summary>
        public bool HasNoUserRights { get; private set; }

        public override string Name
        {
            get { return Text.PreparationTitle; }
        }

        public override string Remark
        {
            [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "See CR_091555.")]
            get { return base.Remark; }
            set
            {
                // Rejects remarks containing any of these characters with ArgumentException; value
                // must not be null, since IndexOfAny is called on it.
                if (value.IndexOfAny(@"\/:*?'""|&<>".ToCharArray()) != -1)
                {
                    throw new ArgumentException(Text.NotAllowedCharacters);
                }
                base.Remark = value;
            }
        }

        public override IEnumerable<IChecklistItem> Checklist
        {
            get
            {
                return _items;
            }
        }

        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get
            {
                return Array.Empty<IChecklistItemOption>();
            }
        }

        public PreparationActivity(ICore core, IArmService armService, IRecordService recordService)
            : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _armService = armService;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            var doc = new XmlDocument();
            var rights = await _armService.GetRightsManagementDataAsync(_core.Session.User.TechnicianId, ServiceTools.BalanceFunctions);
            doc.LoadXml(rights);
            // UserRightsNode is an XPath from the document root; a missing node denies rights just
            // as the text False does, and the comparison is case-sensitive, so any other text
            // grants them.
            var node = doc.SelectSingleNode(UserRightsNode);
            if (node == null || node.InnerText == "False")
            {
                HasNoUserRights = true;
            }
            else
            {
                HasNoUserRights = false;
                // Base activation runs only when rights are granted.
                await base.OnActivateAsync(cancellationToken);
            }
        }

        protected override void OnReset()
        {
            _items = new[] {new ChecklistItem("A)", "EnsureInstrumentInstalled", "InMotion:EnsureInstrumentInstalled", Array.Empty<IChecklistItemOption>()),
                new ChecklistItem("B)", "PrepareServiceTools", "InMotion:PrepareServiceTools", Array.Empty<IChecklistItemOption>())};
        }

        public override Task Finish()
        {
            if (HasNoUserRights)
            {
                // Without rights the step is marked finished and completion is raised here instead
                // of going through base.Finish; the returned task is already complete.
                State = ChecklistActivityState.Finished;
                RaiseCompleted();
                return Task.FromResult(0);
            }
            else
            {
                return base.Finish();
            }
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            foreach (var i in Checklist)
            {
                // Items with no options are skipped; each written item needs one checked option,
                // because First throws otherwise, and the parameter stores that option's NameKey
                // rather than its display name.
                if (i.Options.Any())
                {
                    formattedResult.AppendParameter(
                        new TranslatableParameter { Key = i.TextKey, Value = i.Options.First(option => option.IsChecked).NameKey });
                }
            }
        }

        protected override void AppendRemarks(FormattedResult formattedResult)
        {
            // The remark is written even when it is empty.
            formattedResult.AppendParameter(new Parameter { Key = "Base:RemarksTitle", Value = Remark });
        }

        #endregion
    }
}
