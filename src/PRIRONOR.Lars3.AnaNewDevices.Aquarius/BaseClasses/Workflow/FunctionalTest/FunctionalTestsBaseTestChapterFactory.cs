using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceDate;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.FunctionalTest
{
    /// <summary>
    /// Base of the chapter factories of the functional-test reports: the test chapter is built from
    /// the defined modules (derived class), followed by the service data chapter (service date) and
    /// the report creation chapter.
    /// </summary>
    public abstract class FunctionalTestsBaseTestChapterFactory : AquariusBaseTestChapterFactory, IFunctionalTestsBaseTestChapterFactory
    {
        private readonly IActivityFactory _activityFactory;

        protected FunctionalTestsBaseTestChapterFactory(IActivityFactory activityFactory)
            : base(activityFactory)
        {
            _activityFactory = activityFactory;
        }

        /// <summary>
        /// The tests of the modules defined for the report.
        /// </summary>
        public abstract Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken);

        /// <summary>
        /// The report creation chapter.
        /// </summary>
        public abstract Chapter CreateCreateReportChapter();

        /// <summary>
        /// For a resumed report the tests of the defined modules are built again; they start without
        /// the earlier results, which stay in the report.
        /// </summary>
        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            return Task.Run(() => CreateTestChapterFromDefinedModules(CancellationToken.None)).Result;
        }

        /// <summary>
        /// The service data chapter: setting the service date, optional.
        /// </summary>
        public virtual Chapter CreateServiceDataChapter()
        {
            var type = typeof(ServiceDateActivity);
            var chapter = new AquariusChapter { Name = _activityFactory.GetActivityDisplayName(type) };
            chapter.AddItem(GetWorkflowItem(type, chapter, false));
            return chapter;
        }

        /// <summary>
        /// The report creation chapter of a resumed report.
        /// </summary>
        public virtual Chapter CreateCreateReportChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            return CreateCreateReportChapter();
        }
    }
}
