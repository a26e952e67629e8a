/*
 * Builds the certificate chapters for mass comparator tests in two ways that share one layout. The
 * override lists all seven test activity types as a template, while the dictionary overload adds
 * an item only for each test whose key appears among the finished results, attaching that result.
 * Both produce a CertificateChapter marked as a filtered list and keep the same order and
 * mandatory flags. The four-argument GetWorkflowItem builds the result-carrying items and uses the
 * activity factory kept in the field.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Workflow;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator;

namespace PRIRONOR.Lars3.Balance.IndustryBalances.Report.CertificateReport
{    
    /// <summary>
    /// Builds the certificate chapters for the mass comparator, either as a full template or from
    /// the tests that have already finished.
    /// </summary>
    public class McCertificateTestChapterFactory : TestChapterBaseFactory, IMcCertificateTestChapterFactory
    {    
        /// <summary>
        /// Kept here as well as passed to the base, because the four-argument GetWorkflowItem below
        /// builds its items directly and needs the factory.
        /// </summary>
        readonly IActivityFactory _activityFactory;
        
        public McCertificateTestChapterFactory(IActivityFactory activityFactory, IBuiltInWeights builtInWeights, ICore core)
            : base(activityFactory, builtInWeights, core)
        {
            _activityFactory = activityFactory;
        }

        /// <summary>
        /// Template chapter: the two repeatability tests are mandatory, and the optional copies and
        /// remaining tests follow in a fixed order.
        /// </summary>
        public override PRIRONOR.Lars3.Workflow.Chapter CreateTestChapter(PRIRONOR.Lars3.WorkflowBase.Workflow.TestChapterType testChapterType)
        {
            // Despite its name, this chapter holds every certificate test type, not only
            // linearity.
            var linearityChapter = new CertificateChapter
            {
                IsFilteredList = true
            };
            
            // The three-argument overload is used here, so template items carry no finished
            // result.
            linearityChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Repeatability.ABA.McCertificate.ExternalMandatory.McCertificateExternalRepeatabilityAbaMandatoryTestActivity), linearityChapter, true));
            linearityChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Repeatability.ABA.McCertificate.ExternalCombinedMandatory.McCertificateExternalRepeatabilityCombinedMandatoryTestActivity), linearityChapter, true));
            // Order is two mandatory repeatability tests, their two optional copies, then
            // eccentricity, linearity and sensitivity; the dictionary overload repeats this order,
            // so a change here should be mirrored there.
            linearityChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Repeatability.ABA.McCertificate.ExternalOptional.McCertificateExternalRepeatabilityAbaOptionalTestActivity), linearityChapter, false));
            linearityChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Repeatability.ABA.McCertificate.ExternalCombinedOptional.McCertificateExternalRepeatabilityCombinedOptionalTestActivity), linearityChapter, false));
            linearityChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Eccentricity.McCertificate.McCertificateEccentricityTestActivity), linearityChapter, false));
            linearityChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Linearity.Differential.McCertificate.McCertificateLinearityDifferentialTestActivity), linearityChapter, false));
            linearityChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Sensitivity.McCertificate.McCertificateSensitivityTestActivity), linearityChapter, false));

            return linearityChapter;
        }

        /// <summary>
        /// Adds only the tests that have a finished result, keeping the same order and mandatory
        /// flags as the template. Null results throw here, and an empty dictionary produces an
        /// empty chapter.
        /// </summary>
        public PRIRONOR.Lars3.Workflow.Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            // Marked as a filtered list, the same as the template chapter.
            var workflowChapter = new CertificateChapter
            {
                IsFilteredList = true
            };

            // Each lookup is guarded by ContainsKey, so a missing test is skipped instead of
            // throwing KeyNotFoundException. For example, a dictionary holding only Sensitivity
            // and Eccentricity yields two items, eccentricity first, because insertion order
            // follows these checks, not the dictionary.
            if (finishedResults.ContainsKey(MassComparatorTest.ExternalRepeatabilityAba))
            {
                // Only the two non-optional repeatability tests are marked mandatory, as in the
                // template.
                workflowChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Repeatability.ABA.McCertificate.ExternalMandatory.McCertificateExternalRepeatabilityAbaMandatoryTestActivity), workflowChapter, true, finishedResults[MassComparatorTest.ExternalRepeatabilityAba]));
            }
            if (finishedResults.ContainsKey(MassComparatorTest.ExternalRepeatabilityCombined))
            {
                workflowChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Repeatability.ABA.McCertificate.ExternalCombinedMandatory.McCertificateExternalRepeatabilityCombinedMandatoryTestActivity), workflowChapter, true, finishedResults[MassComparatorTest.ExternalRepeatabilityCombined]));
            }
            // The optional copies are added with their own keys, so a run can include both the
            // mandatory and the optional variant of the same test.
            if (finishedResults.ContainsKey(MassComparatorTest.ExternalRepeatabilityAbaOptional))
            {
                workflowChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Repeatability.ABA.McCertificate.ExternalOptional.McCertificateExternalRepeatabilityAbaOptionalTestActivity), workflowChapter, false, finishedResults[MassComparatorTest.ExternalRepeatabilityAbaOptional]));
            }
            if (finishedResults.ContainsKey(MassComparatorTest.ExternalRepeatabilityCombinedOptional))
            {
                workflowChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Repeatability.ABA.McCertificate.ExternalCombinedOptional.McCertificateExternalRepeatabilityCombinedOptionalTestActivity), workflowChapter, false, finishedResults[MassComparatorTest.ExternalRepeatabilityCombinedOptional]));
            }
            // Eccentricity, linearity and sensitivity are never mandatory, whether or not they
            // finished.
            if (finishedResults.ContainsKey(MassComparatorTest.Eccentricity))
            {
                workflowChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Eccentricity.McCertificate.McCertificateEccentricityTestActivity), workflowChapter, false, finishedResults[MassComparatorTest.Eccentricity]));
            }
            if (finishedResults.ContainsKey(MassComparatorTest.LinearityDifferential))
            {
                workflowChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Linearity.Differential.McCertificate.McCertificateLinearityDifferentialTestActivity), workflowChapter, false, finishedResults[MassComparatorTest.LinearityDifferential]));
            }
            if (finishedResults.ContainsKey(MassComparatorTest.Sensitivity))
            {
                workflowChapter.AddItem(GetWorkflowItem(typeof(Balance.Test.Sensitivity.McCertificate.McCertificateSensitivityTestActivity), workflowChapter, false, finishedResults[MassComparatorTest.Sensitivity]));
            }
            
            // Returned even when no key matched, giving an empty chapter rather than null.
            return workflowChapter;
        }

        /// <summary>
        /// Each item carries its finished result so that the certificate can show it without
        /// running the test again.
        /// </summary>
        public PRIRONOR.Lars3.Workflow.IWorkflowItem GetWorkflowItem(Type type, Chapter chapter, bool isMandatory, ExecutorResult finishedResult)
        {
            // The item is created directly here, not through the base factory, so the finished
            // result can be passed to its constructor.
            var workflowItem = new CertificateActivityWorkflowItem(_activityFactory, type, chapter, finishedResult);
            // Set after construction, so the flag passed in decides whether the item is mandatory.
            workflowItem.IsMandatory = isMandatory;
            return workflowItem;
        }
    }
}
