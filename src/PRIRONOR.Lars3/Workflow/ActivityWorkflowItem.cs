using System;
using PRIRONOR.Lars3.Activity;

namespace PRIRONOR.Lars3.Workflow
{
    /// <summary>
    /// Workflow item that runs an activity of the given type, created by the activity factory on
    /// every start. The item takes over the activity's result when it completes; a canceled run
    /// keeps the result of the previous run.
    /// </summary>
    public class ActivityWorkflowItem : WorkflowItemBase
    {
        private readonly IActivityFactory _activityFactory;
        private readonly string _name;
        private readonly object _workflowItemConfiguration;
        private IActivity _activity;

        public ActivityWorkflowItem(IActivityFactory activityFactory, Type activityType, Chapter chapter, string newWorkflowItemName = null, object workflowItemConfiguration = null)
            : base(chapter)
        {
            if (activityFactory == null)
            {
                throw new ArgumentNullException(nameof(activityFactory));
            }

            if (activityType == null)
            {
                throw new ArgumentNullException(nameof(activityType));
            }

            _activityFactory = activityFactory;
            ActivityType = activityType;
            _workflowItemConfiguration = workflowItemConfiguration;
            // Without a name of its own the item shows the display name of its activity.
            _name = newWorkflowItemName ?? activityFactory.GetActivityDisplayName(activityType);
        }

        public Type ActivityType { get; }

        public override string Name
        {
            get { return _name; }
        }

        public override object WorkflowItemConfiguration
        {
            get { return _workflowItemConfiguration; }
        }

        /// <summary>
        /// Data of the activity of the current run counts while it is not completed.
        /// </summary>
        public override bool HasUnsavedData
        {
            get { return _activity != null && _activity.HasUnsavedData; }
        }

        public override IActivity Start()
        {
            var activity = _activityFactory.CreateActivity(ActivityType);
            activity.IsPartOfAWorkflow = true;
            if (_workflowItemConfiguration != null)
            {
                activity.SetConfiguration(_workflowItemConfiguration);
            }

            activity.Completed += Activity_Completed;
            _activity = activity;
            return activity;
        }

        private void Activity_Completed(object sender, EventArgs e)
        {
            var activity = (IActivity)sender;
            activity.Completed -= Activity_Completed;
            if (ReferenceEquals(activity, _activity))
            {
                _activity = null;
            }

            if (activity.Result != ExecutorResult.Canceled)
            {
                Result = activity.Result;
            }

            RaisePropertyChanged(nameof(HasUnsavedData));
            RaiseCompleted();
        }
    }
}
