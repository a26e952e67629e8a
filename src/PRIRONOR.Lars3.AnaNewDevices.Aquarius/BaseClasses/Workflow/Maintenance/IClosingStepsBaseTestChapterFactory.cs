/*
 * Chapter factory for closing steps that builds the wear and spare parts, service data,
 * recommendations and report creation chapters synchronously.
 */
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance
{
    public interface IClosingStepsBaseTestChapterFactory : IAquariusBaseTestChapterFactory
    {
        Chapter CreateWearAndSparePartsChapter();
        Chapter CreateServiceDataChapter();
        Chapter CreateRecommendationsChapter();
        Chapter CreateCreateReportChapter();
    }
}
