using System.Threading.Tasks;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report
{
    /// <summary>
    /// Lifecycle state recorded for a section of collected BIN data. Explicit values keep stored
    /// numbers stable, so existing members must not be renumbered.
    /// </summary>
    public enum BinSectionState
    {
        /// <summary>
        /// Zero is the default of the enum, so a section whose state was never set reads as
        /// unknown.
        /// </summary>
        unknown = 0,
        Started = 1,
        Config = 2,
        Paused = 3,
        ReStarted = 4,
        Closed = 5
    }

    /// <summary>
    /// Identifies which kind of object a BIN section was written from. The numbers are explicit so
    /// stored sections keep their meaning when members are added or reordered.
    /// </summary>
    public enum BinSectionType
    {
        /// <summary>
        /// Zero is the default, so an untyped section reads as None.
        /// </summary>
        None = 0,
        WorkflowBaseProExecutable = 1,
        WorkflowBasePro = 2,
        ChapterBasePro = 3,
        IWorkflowItem = 4,
        ICertificateWorkflowItem = 5,
        ChecklistReportActivity = 6,
        IReportActivity = 7,
        IActivity = 8,
        /// <summary>
        /// Marks a section that holds raw XML rather than one of the object kinds above.
        /// </summary>
        XMLStream = 9
    }

    /// <summary>
    /// Creator of Work flow Pro report
    /// </summary>
    public interface IWorkflowProCustomerReportCreator
    {
        /// <summary>
        /// Initialize the final report after first bin file has qurried 
        /// </summary>
        ICustomerReport Initialize(TypeOfReport reportType);

        /// <summary>
        /// Returns the report type this creator is currently working with.
        /// </summary>
        TypeOfReport getTypeOfReport();

        /// <summary>
        /// Maps a final report type to the report type used for the intermediate BIN file.
        /// </summary>
        TypeOfReport getTypeOfBINReport(TypeOfReport reportType);

        /// <summary>
        /// Reset
        /// </summary>
        void Reset();

        /// <summary>
        /// Assemble the final report based on the type of work flow pro report user selected before activity started
        /// </summary>
        Task<ICustomerReport> AssembleFinalReport(TypeOfReport reportType, ICustomerReport collectedBinData, ICustomerReport finalReport);


        /// <summary>
        /// Get the Final report 
        /// </summary>
        /// <param name="typeOfReport">Type of report user will like to get</param>
        /// <param name="path">File path to write to</param>
        void WriteFinalReport(TypeOfReport typeOfReport, string path, ICustomerReport finalReport);

        /// <summary>
        /// Creates an empty report for collecting BIN data of the given type.
        /// </summary>
        ICustomerReport GetNewCustomerReportForBinFile(TypeOfReport reportType);

        /// <summary>
        /// Creates an empty report to receive the assembled final output.
        /// </summary>
        ICustomerReport GetNewCustomerReportForFinalFile(TypeOfReport reportType);
    }

    /// <summary>
    /// Extends the customer report file handler with BIN collection and a permission flag for the
    /// final result.
    /// </summary>
    public interface IWorkflowProCustomerReportFileHandler : ICustomerReportFileHandler
    {
        /// <summary>
        /// Add Data  to current BIN File
        /// </summary>
        /// <param name="objectToAdd"> Can be any of the PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report.BinSection objects</param>
        bool AddDataToBinFile(BinSection objectToAdd);

        /// <summary>
        /// Gets a value indicating whether there is permission to create the final result.
        /// </summary>
        bool HasPermissionToCreateFinalResult();

        /// <summary>
        /// Sets no permission to create final result.
        /// </summary>
        void SetNoPermissionToCreateFinalResult();
    }
}
