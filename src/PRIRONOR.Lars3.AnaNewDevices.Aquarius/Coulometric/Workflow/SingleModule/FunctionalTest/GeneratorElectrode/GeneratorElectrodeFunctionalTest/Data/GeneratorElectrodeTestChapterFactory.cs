/*
 * Builds the generator-electrode functional-test chapter: a titled AquariusChapter with the
 * module-definition step followed by the electrode test activity, each obtained through the base
 * class's GetWorkflowItem with the activity factory supplied at construction.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.GeneratorElectrodeFunctionalTest.Data
{
	public class GeneratorElectrodeTestChapterFactory : AquariusBaseTestChapterFactory, IGeneratorElectrodeTestChapterFactory
	{
		public GeneratorElectrodeTestChapterFactory(IActivityFactory activityFactory)
			: base(activityFactory)
		{}

		/// <summary>
		/// Ignores testChapterType, so every chapter type gets the same two items; the order of the
		/// AddItem calls fixes the step order.
		/// </summary>
		public override Chapter CreateTestChapter(TestChapterType testChapterType)
		{
			var chapter = new AquariusChapter();
			chapter.Name = AquariusText.GeneratorElectrodeTitle;

			chapter.AddItem(GetWorkflowItem(typeof(DefineModulesActivity), chapter));
			// Second item, so the electrode test runs only after modules have been defined.
			chapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeTestActivity), chapter));

			return chapter;
		}

		/// <summary>
		/// Returns an empty chapter whatever finishedResults holds, so this overload adds no items.
		/// </summary>
		public override Chapter CreateTestChapter(System.Collections.Generic.Dictionary<object, ExecutorResult> finishedResults)
		{
			return new AquariusChapter();
		}
	}
}
