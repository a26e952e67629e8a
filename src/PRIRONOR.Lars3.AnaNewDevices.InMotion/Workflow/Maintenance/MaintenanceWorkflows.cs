using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.ArmRack;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.RotationPosition;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.Tower;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.BarcodeRfId;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Mechanics;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Sensors;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Cleaning;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.VisualInspection;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.ServiceDate;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Workflow.Maintenance
{
    public interface IInspectionCleaningAndPartsWorkflow : ICertificateAsFoundTestBaseWorkflow { }

    public interface IFunctionalTestsWorkflow : ICertificateAsFoundTestBaseWorkflow { }

    public interface IAdjustmentsWorkflow : ICertificateAsFoundTestBaseWorkflow { }

    public interface ITestsAfterAdjustmentWorkflow : ICertificateAsFoundTestBaseWorkflow { }

    public interface IClosingStepsWorkflow : ICertificateAsFoundTestBaseWorkflow { }

    /// <summary>
    /// One phase of the preventive maintenance: a chapter with one step per activity, each written to
    /// the report under its <see cref="InMotionActivity"/> name. A step whose saved result is handed
    /// in starts with it. Completed is raised when a step completes and every mandatory step passed.
    /// </summary>
    public abstract class InMotionMaintenanceWorkflow : ObservableObject, IUniqueExtension
    {
        private readonly IActivityFactory _activityFactory;
        private bool _canFinish;

        public event EventHandler Completed;

        protected InMotionMaintenanceWorkflow(IActivityFactory activityFactory)
        {
            if (activityFactory == null) { throw new ArgumentNullException(nameof(activityFactory)); }
            _activityFactory = activityFactory;
        }

        public abstract string Name { get; }

        /// <summary>
        /// The steps of the phase: the report name of each and its activity.
        /// </summary>
        protected abstract IDictionary<InMotionActivity, Type> Steps { get; }

        /// <summary>
        /// Whether the steps must pass before the phase can finish.
        /// </summary>
        protected virtual bool IsMandatory => true;

        public ObservableCollection<Chapter> Chapters { get; } = new ObservableCollection<Chapter>();

        public bool CanFinish
        {
            get { return _canFinish; }
            private set
            {
                if (value != _canFinish)
                {
                    _canFinish = value;
                    RaisePropertyChanged(nameof(CanFinish));
                }
            }
        }

        public bool HasUnsavedData => Chapters.Any(chapter => chapter.Items.Any(item => item.HasUnsavedData));

        public Task InitializeAsync()
        {
            return InitializeAsync(null);
        }

        public Task InitializeAsync(Dictionary<object, ExecutorResult> finishedResults)
        {
            Chapters.Clear();
            var chapter = new Chapter { Name = Name };
            foreach (var step in Steps)
            {
                ExecutorResult result;
                var item = finishedResults != null && finishedResults.TryGetValue(step.Key, out result)
                    ? new CertificateActivityWorkflowItem(_activityFactory, step.Value, chapter, result)
                    : new ActivityWorkflowItem(_activityFactory, step.Value, chapter);
                item.IsMandatory = IsMandatory;
                item.Completed += Item_Completed;
                chapter.AddItem(item);
            }
            Chapters.Add(chapter);
            UpdateCanFinish();
            return Task.CompletedTask;
        }

        public bool CanStartItem(IWorkflowItem item)
        {
            return Chapters.Any(chapter => chapter.IsOpen && chapter.Items.Contains(item));
        }

        private void Item_Completed(object sender, EventArgs e)
        {
            UpdateCanFinish();
            if (CanFinish)
            {
                Completed?.Invoke(this, EventArgs.Empty);
            }
        }

        private void UpdateCanFinish()
        {
            CanFinish = Chapters.SelectMany(chapter => chapter.Items)
                .All(item => !item.IsMandatory || item.Result == ExecutorResult.Passed);
        }
    }

    /// <summary>Visual inspection and cleaning.</summary>
    public class InspectionCleaningAndPartsWorkflow : InMotionMaintenanceWorkflow, IInspectionCleaningAndPartsWorkflow
    {
        public InspectionCleaningAndPartsWorkflow(IActivityFactory activityFactory) : base(activityFactory) { }

        public override string Name => InMotionText.InspectionCleaningAndPartsTitle;

        protected override IDictionary<InMotionActivity, Type> Steps => new Dictionary<InMotionActivity, Type>
        {
            { InMotionActivity.VisualChecks, typeof(VisualInspectionActivity) },
            { InMotionActivity.Cleaning, typeof(CleaningActivity) }
        };
    }

    /// <summary>The automatic tests of mechanics, sensors and options.</summary>
    public class FunctionalTestsWorkflow : InMotionMaintenanceWorkflow, IFunctionalTestsWorkflow
    {
        public FunctionalTestsWorkflow(IActivityFactory activityFactory) : base(activityFactory) { }

        public override string Name => InMotionText.FunctionalTestTitle;

        protected override IDictionary<InMotionActivity, Type> Steps => new Dictionary<InMotionActivity, Type>
        {
            { InMotionActivity.MechanicsTests, typeof(AutoMechanicsTestActivity) },
            { InMotionActivity.SensorsTests, typeof(AutoSensorsTestActivity) },
            { InMotionActivity.OptionsTests, typeof(BarcodeRfIdTestActivity) }
        };
    }

    /// <summary>The adjustments, done only where a test asked for them.</summary>
    public class AdjustmentsWorkflow : InMotionMaintenanceWorkflow, IAdjustmentsWorkflow
    {
        public AdjustmentsWorkflow(IActivityFactory activityFactory) : base(activityFactory) { }

        public override string Name => InMotionText.AdjustmentsTitle;

        protected override bool IsMandatory => false;

        protected override IDictionary<InMotionActivity, Type> Steps => new Dictionary<InMotionActivity, Type>
        {
            { InMotionActivity.ArmRackAdjustment, typeof(ArmRackAdjustmentActivity) },
            { InMotionActivity.TowerAdjustment, typeof(TowerAdjustmentActivity) },
            { InMotionActivity.RotationPositionAdjustment, typeof(RotationPositionAdjustmentActivity) }
        };
    }

    /// <summary>The mechanics test again after an adjustment.</summary>
    public class TestsAfterAdjustmentWorkflow : InMotionMaintenanceWorkflow, ITestsAfterAdjustmentWorkflow
    {
        public TestsAfterAdjustmentWorkflow(IActivityFactory activityFactory) : base(activityFactory) { }

        public override string Name => InMotionText.TestsAfterAdjustmentTitle;

        protected override bool IsMandatory => false;

        protected override IDictionary<InMotionActivity, Type> Steps => new Dictionary<InMotionActivity, Type>
        {
            { InMotionActivity.MechanicsTests, typeof(AutoMechanicsTestActivity) }
        };
    }

    /// <summary>The next service date.</summary>
    public class ClosingStepsWorkflow : InMotionMaintenanceWorkflow, IClosingStepsWorkflow
    {
        public ClosingStepsWorkflow(IActivityFactory activityFactory) : base(activityFactory) { }

        public override string Name => InMotionText.ClosingStepsTitle;

        protected override IDictionary<InMotionActivity, Type> Steps => new Dictionary<InMotionActivity, Type>
        {
            { InMotionActivity.NextServiceDate, typeof(ServiceDateActivity) }
        };
    }
}
