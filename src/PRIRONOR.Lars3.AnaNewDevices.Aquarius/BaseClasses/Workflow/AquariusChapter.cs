using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    /// <summary>
    /// The chapter type of the Aquarius test and calibration workflows; its result is the chapter's
    /// (the worst result of its mandatory steps).
    /// </summary>
    public class AquariusChapter : Chapter
    {
    }
}
