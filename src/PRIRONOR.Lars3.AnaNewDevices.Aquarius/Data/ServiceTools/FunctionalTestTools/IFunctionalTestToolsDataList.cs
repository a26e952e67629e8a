using System.Collections.Generic;
using System.ComponentModel;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ServiceTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools
{
    /// <summary>
    /// <para>
    /// Provides a list of properties to update that contains information about devices available for the system.
    /// </para>
    /// <para>
    /// Implements the <see cref="INotifyPropertyChanged"/>.
    /// </para>
    /// </summary>
    public interface IFunctionalTestToolsDataList : IServiceToolDataList
    {
        #region  Public Propeties

        /// <summary>
        /// Validated properties of the functional test tools being edited.
        /// </summary>
        IReadOnlyList<IMultipleValidatableProperty> PropertiesList { get; }
        #endregion  Public Propeties

        #region  Public Methods

        /// <summary>
        /// Builds the record to be stored from the current values.
        /// </summary>
        FunctionalTestToolDataInputRecord GetFunctionalTestToolDataInputRecord();
        #endregion Public Methods
    }
}
