namespace PRIRONOR.Lars3.Balance.Workflow.Configuration
{
    /// <summary>
    /// The step a load data workflow is at. The balance families name the steps of their own
    /// sequence: load cell data first (unless skipped), then the type data, then done.
    /// </summary>
    public enum LoadDataState
    {
        /// <summary>The load cell data is to be loaded.</summary>
        LoadCellData,

        /// <summary>The load cell data is to be loaded; the balance is idle.</summary>
        LoadCellOnIdle,

        /// <summary>The type data is to be loaded.</summary>
        TypeData,

        /// <summary>The type data is to be loaded.</summary>
        LoadTypeData,

        /// <summary>The type data is to be loaded; the balance is idle.</summary>
        TypeDataOnIdle,

        /// <summary>The type data is to be downloaded into the balance.</summary>
        DownloadData,

        /// <summary>All data is loaded.</summary>
        Completed,

        /// <summary>All data is loaded.</summary>
        Done,

        /// <summary>All data is loaded; the result is shown.</summary>
        Result
    }
}
