using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.DSens.DSensCalibration.Data
{
    /// <summary>
    /// One chapter: the dSens calibration (on the dSens sensors defined for the workflow, else the
    /// connected ones).
    /// </summary>
    public class DSensCalibrationTestChapterFactory : AquariusBaseTestChapterFactory, IDSensCalibrationTestChapterFactory
    {
        public DSensCalibrationTestChapterFactory(IActivityFactory activityFactory)
            : base(activityFactory)
        {
        }

        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            var chapter = new AquariusChapter { Name = AquariusText.CalibrateDSensTitle };
            chapter.AddItem(GetWorkflowItem(typeof(PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DSens.DSensCalibrationActivity), chapter));
            return chapter;
        }

        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            return new AquariusChapter();
        }
    }
}
