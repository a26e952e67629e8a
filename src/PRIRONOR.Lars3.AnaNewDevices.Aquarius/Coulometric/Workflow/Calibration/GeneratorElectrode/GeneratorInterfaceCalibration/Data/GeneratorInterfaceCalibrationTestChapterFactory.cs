/*
 * Builds the chapter for the generator-interface calibration: a titled AquariusChapter holding two
 * workflow items, the module-definition step followed by the calibration activity, each obtained
 * through the base class's GetWorkflowItem with the activity factory passed in at construction.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Calibration.GeneratorInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.GeneratorInterfaceCalibration.Data
{
	public class GeneratorInterfaceCalibrationTestChapterFactory : AquariusBaseTestChapterFactory, IGeneratorInterfaceCalibrationTestChapterFactory
	{
		public GeneratorInterfaceCalibrationTestChapterFactory(IActivityFactory activityFactory)
			: base(activityFactory)
		{}

		/// <summary>
		/// Ignores testChapterType and builds the same chapter every time, and the order of the
		/// AddItem calls fixes the step order: modules are defined before calibrating.
		/// </summary>
		public override Chapter CreateTestChapter(TestChapterType testChapterType)
		{
			var chapter = new AquariusChapter();
			chapter.Name = AquariusText.CalibrateGeneratorInterfaceTitle;

			chapter.AddItem(GetWorkflowItem(typeof(DefineModulesActivity), chapter));
			// Fully qualified so it names the activity in
			// Coulometric.Calibration.GeneratorInterface; unqualified, the same-named workflow
			// activity of the enclosing namespace would be chosen instead.
			chapter.AddItem(GetWorkflowItem(typeof(Coulometric.Calibration.GeneratorInterface.GeneratorInterfaceCalibrationActivity), chapter));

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
