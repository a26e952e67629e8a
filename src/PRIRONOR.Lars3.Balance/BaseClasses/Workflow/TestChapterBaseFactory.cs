/*
 * Builds the test and adjustment chapters of a balance workflow. CreateTestChapter lays down a
 * fixed sequence of test items. One CreateAdjustmentChapter overload derives adjustments from the
 * failed items of a finished test set; the other derives them from adjustment states reported by
 * the instrument. Both overloads cascade, so once one adjustment is added every later stage is
 * added too, and they choose internal or external sensitivity adjustments through
 * HasBuiltInWeights. Items are created through virtual Get…WorkflowItem methods that
 * device-specific subclasses can override.
 */
using PRIRONOR.Lars3.Balance.Test.Eccentricity;
using PRIRONOR.Lars3.Balance.Test.Linearity.Differential;
using PRIRONOR.Lars3.Balance.Test.Repeatability.External;
using PRIRONOR.Lars3.Balance.Test.Sensitivity;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.BaseClasses.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.Balance.Adjustment.Eccentricity;
using PRIRONOR.Lars3.Balance.Adjustment.Linearity;
using PRIRONOR.Lars3.Balance.Adjustment.Linearity.General;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalUserSensitivity;
using PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Workflow
{
    /// <summary>
    /// Base class for the device-specific class that creates test and adjustment chapters.
    /// </summary>
    public abstract class TestChapterBaseFactory : WorkflowTestChapterBaseFactory, ITestChapterBaseFactory
    {
        /// <summary>
        /// Reference to the activity factory.
        /// </summary>
        private readonly IActivityFactory _activityFactory;

        private readonly IBuiltInWeights _builtInWeights;
        private readonly ICore _core;
        /// <summary>
        /// Exposed so that device-specific subclasses can query the weights and core state
        /// themselves.
        /// </summary>
        protected IBuiltInWeights BuiltInWeights => _builtInWeights;
        protected ICore Core => _core;

        protected TestChapterBaseFactory(IActivityFactory activityFactory, IBuiltInWeights builtInWeights, ICore core)
            : base(activityFactory)
        {
            _activityFactory = activityFactory;
            _builtInWeights = builtInWeights;
            _core = core;
        }
        /// <summary>
        /// Creates a test chapter in the correct order.Workflow items can be configured for specific settings of the instrument.
        /// For a test set only, a CertificateWorkflowItem is added at the beginning.
        /// </summary>
        /// <param name="testChapterType"></param>
        /// <returns>A test chapter.</returns>
        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            var chapter = new Chapter();

            // Only the test-set-only variant starts with a certificate item, created with a null
            // second argument.
            if (testChapterType == TestChapterType.TestSetOnly)
            {
                chapter.AddItem(new CertificateWorkflowItem(chapter, null));
            }

            // Repeatability, eccentricity and linearity tests are mandatory only for
            // ExtendedTests, while the final sensitivity test is mandatory for every chapter type.
            chapter.AddItem(GetWorkflowItem(typeof(ExternalRepeatabilityTestActivity), chapter, testChapterType == TestChapterType.ExtendedTests ? true : false));
            chapter.AddItem(GetWorkflowItem(typeof(ExternalEccentricityTestActivity), chapter, testChapterType == TestChapterType.ExtendedTests ? true : false));
            chapter.AddItem(GetWorkflowItem(typeof(LinearityDifferentialTestActivity), chapter, testChapterType == TestChapterType.ExtendedTests ? true : false));
            chapter.AddItem(GetWorkflowItem(typeof(ExternalSensitivityTestActivity), chapter, true));

            return chapter;
        }

        /// <summary>
        /// Creates an adjustment chapter according to the test set of the previous chapter. 
        /// </summary>
        /// <param name="testSet">The test set.</param>
        /// <returns></returns>
        public virtual Chapter CreateAdjustmentChapter(IReadOnlyList<IWorkflowItem> testSet)
        {
            var chapter = new Chapter { Name = Properties.Text.Adjustments };
            var previousChapterFailed = false;

            // Build workflow items containing the failed Eccentricity, Linearity and or Sensitivity test.
            var failedTestWorkflowItems = testSet
                .Where(x => x.Result == ExecutorResult.Failed && x.Name != GetActivityDisplayName(typeof(ExternalRepeatabilityTestActivity))).ToList();

            if (failedTestWorkflowItems.Count == 0)
            {
                return chapter;
            }

            // Only the first failed item in test-set order decides where the cascade starts.
            // Example: with both eccentricity and sensitivity failed, eccentricity is the start,
            // and eccentricity, linearity and the sensitivity group are all added.
            var failedTestWorkflowItem = failedTestWorkflowItems.First();

            if (failedTestWorkflowItem.Name == GetActivityDisplayName(typeof(ExternalEccentricityTestActivity)))
            {
                previousChapterFailed = true;
                chapter.AddItem(GetEccentricityAdjustmentWorkflowItem(chapter, true));
            }

            // previousChapterFailed carries the cascade, so a failed eccentricity test also forces
            // linearity and the sensitivity adjustments below it. A failed linearity test forces
            // the sensitivity group but not eccentricity.
            if (previousChapterFailed || failedTestWorkflowItem.Name == GetActivityDisplayName(typeof(LinearityDifferentialTestActivity)))
            {
                previousChapterFailed = true;
                chapter.AddItem(GetLinearityAdjustmentWorkflowItem(chapter, true));
            }

            var hasBuiltInWeights = HasBuiltInWeights();

            if (previousChapterFailed || failedTestWorkflowItem.Name == GetActivityDisplayName(typeof(ExternalSensitivityTestActivity)))
            {
                // With built-in weights, the standard, internal service and internal user
                // sensitivity adjustments follow in that order; otherwise only the external
                // service and external user adjustments are used.
                if (hasBuiltInWeights)
                {
                    chapter.AddItem(GetStandardAdjustmentWorkflowItem(chapter, true));
                    chapter.AddItem(GetInternalServiceSensitivityAdjustmentWorkflowItem(chapter, true));
                    chapter.AddItem(GetInternalUserSensitivityAdjustmentWorkflowItem(chapter, true));
                }
                else
                {
                    chapter.AddItem(GetExternalServiceSensitivityAdjustmentWorkflowItem(chapter, true));
                    var deviceInfoExclusionList = _core.Context.DeviceInfoExclusionList.GetDeviceInfoExclusionList();
                    // If the exclusion lookup throws, for example on a null list, the external
                    // user adjustment is added anyway.
                    try
                    {
                        // The external user adjustment is left out only when the exclusion list
                        // holds exactly the localized ExternalUserSensitivityAdjustmentTitle
                        // string.
                        if (deviceInfoExclusionList.Find(x => x.Equals(Properties.Text.ExternalUserSensitivityAdjustmentTitle)) != Properties.Text.ExternalUserSensitivityAdjustmentTitle)
                        {
                            chapter.AddItem(GetExternalUserSensitivityAdjustmentWorkflowItem(chapter, true));
                        }
                    }
                    catch (Exception)
                    {
                        chapter.AddItem(GetExternalUserSensitivityAdjustmentWorkflowItem(chapter, true));
                    }
                }
            }

            return chapter;
        }


        /// <summary>
        /// Creates an adjustment chapter according to the information retrieved from the instrument.
        /// </summary>
        /// <param name="adjustmentInfo">Information about levels of adjustments.</param>
        /// <returns></returns>
        public virtual Chapter CreateAdjustmentChapter(IAdjustmentInfo adjustmentInfo)
        {
            var chapter = new Chapter();
            chapter.Name = Properties.Text.Adjustments;

            // Linearity is added only for a NotAdjusted production linearization; any other state
            // skips it.
            if (adjustmentInfo.ProductionLinearization == AdjustmentState.NotAdjusted)
            {
                chapter.AddItem(GetLinearityAdjustmentWorkflowItem(chapter, true));
            }

            var hasBuiltInWeights = HasBuiltInWeights();

            // chapter.Items.Any() carries the cascade. Example: linearization NotAdjusted with all
            // calibrations adjusted still yields linearity, standard, internal service and
            // internal user adjustments when built-in weights exist.
            if (chapter.Items.Any() || adjustmentInfo.StandardCalibration == AdjustmentState.NotAdjusted)
            {
                // Without built-in weights no standard adjustment is added, so the chapter may
                // still be empty afterwards and the next stage depends only on its own state.
                if (hasBuiltInWeights)
                {
                    chapter.AddItem(GetStandardAdjustmentWorkflowItem(chapter, true));
                }
            }

            if (chapter.Items.Any() || adjustmentInfo.ProductionCalibration == AdjustmentState.NotAdjusted)
            {
                if (hasBuiltInWeights)
                {
                    chapter.AddItem(GetInternalServiceSensitivityAdjustmentWorkflowItem(chapter, true));
                }
                else
                {
                    chapter.AddItem(GetExternalServiceSensitivityAdjustmentWorkflowItem(chapter, true));
                }
            }

            if (chapter.Items.Any() || adjustmentInfo.UserCalibration == AdjustmentState.NotAdjusted)
            {
                if (hasBuiltInWeights)
                {
                    chapter.AddItem(GetInternalUserSensitivityAdjustmentWorkflowItem(chapter, true));
                }
                else
                {
                    var deviceInfoExclusionList = _core.Context.DeviceInfoExclusionList.GetDeviceInfoExclusionList();
                    // An empty list skips the search. A match returns the chapter as built so far,
                    // and because this is the last stage, only the external user adjustment is
                    // left out.
                    if (deviceInfoExclusionList.Count > 0)
                    {
                        if (deviceInfoExclusionList.Find(x => x.Equals(Properties.Text.ExternalUserSensitivityAdjustmentTitle)) == Properties.Text.ExternalUserSensitivityAdjustmentTitle)
                        {
                            return chapter;
                        }
                    }
                    chapter.AddItem(GetExternalUserSensitivityAdjustmentWorkflowItem(chapter, true));
                }
            }

            return chapter;
        }

        /// <summary>
        /// Display names come from the activity factory; the test-set overload compares item names
        /// against these.
        /// </summary>
        protected string GetActivityDisplayName(Type activityType)
        {
            return _activityFactory.GetActivityDisplayName(activityType);
        }

        protected virtual Type GetLinearityAdjustmentActivityType()
        {
            var type = typeof(LinearityAdjustmentActivity);
            // When the factory returns an empty display name for LinearityAdjustmentActivity, the
            // general linearity activity is used instead.
            if (_activityFactory.GetActivityDisplayName(type) == string.Empty)
            {
                type = typeof(GeneralLinearityAdjustmentActivity);
            }

            return type;
        }
        /// <summary>
        /// Each of these methods wraps GetWorkflowItem with one activity type and is virtual, so a
        /// device factory can substitute another activity or change the item.
        /// </summary>
        public virtual IWorkflowItem GetEccentricityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
        {
            return GetWorkflowItem(typeof(EccentricityAdjustmentActivity), chapter, isMandatory);
        }

        public virtual IWorkflowItem GetLinearityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
        {
            return GetWorkflowItem(GetLinearityAdjustmentActivityType(), chapter, isMandatory);
        }

        public virtual IWorkflowItem GetStandardAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
        {
            return GetWorkflowItem(typeof(StandardAdjustmentActivity), chapter, isMandatory);
        }

        public virtual IWorkflowItem GetInternalServiceSensitivityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
        {
            return GetWorkflowItem(typeof(InternalServiceSensitivityAdjustmentActivity), chapter, isMandatory);
        }

        public virtual IWorkflowItem GetInternalUserSensitivityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
        {
            return GetWorkflowItem(typeof(InternalUserSensitivityAdjustmentActivity), chapter, isMandatory);
        }

        public virtual IWorkflowItem GetExternalServiceSensitivityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
        {
            return GetWorkflowItem(typeof(ExternalServiceSensitivityAdjustmentActivity), chapter, isMandatory);
        }

        public virtual IWorkflowItem GetExternalUserSensitivityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
        {
            return GetWorkflowItem(typeof(ExternalUserSensitivityAdjustmentActivity), chapter, isMandatory);
        }

        /// <summary>
        /// Starts from the built-in weights service and lets any additional info dictionary holding
        /// an integer InternalWeightCount override it. Dictionaries are visited in order and the
        /// last integer found wins; a missing key or a non-integer value leaves the previous
        /// result. Example: counts of 2 and then 0 give false.
        /// </summary>
        private bool HasBuiltInWeights()
        {
            var hasBuiltInWeights = _builtInWeights.HasBuiltInWeights;

            var additionalInfoDictionaries = _core.Context.AdditionalInfoDictionaries.GetAdditionalInfoDictionaries();
            if (additionalInfoDictionaries?.Count > 0)
            {
                foreach (var dictionary in additionalInfoDictionaries)
                {
                    dictionary.TryGetValue("InternalWeightCount", out var value);
                    if (value is int)
                    {
                        hasBuiltInWeights = (int)value > 0;
                    }
                }
            }

            return hasBuiltInWeights;
        }
    }
}
