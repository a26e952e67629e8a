using System.ComponentModel;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ServiceTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    /// <summary>
    /// <para>
    /// Provides a list of properties to update that contains information about devices available for the system.
    /// </para>
    /// <para>
    /// Implements the <see cref="INotifyPropertyChanged"/>.
    /// </para>
    /// </summary>
    public interface ICalibrationToolsDataList : IServiceToolDataList
    {
        #region  Public Propeties

        /// <summary>
        /// One list per tool type; SelectedToolType decides which one is being edited.
        /// </summary>
        BuretteDataList BuretteDataList { get; }
        MultiMeterDataList MultiMeterDataList { get; }

        MicrometerDataList MicrometerDataList { get; }
        MicrometerAdaptorDataList MicrometerAdaptorDataList { get; }

        ResistorBoxDataList ResistorBoxDataList { get; }


        /// <summary>
        /// <para>
        /// Gets a value telling whether the Serial Number already exists in the Database.
        /// </para>
        /// </summary>
        /// <value><c>True</c> if Serial Number exists; otherwise, <c>false</c>.</value>
        bool SelectedItemHasSameExistingSerialNumber { get; }


        /// <summary>
        /// Chooses the tool list that UpdateSelectedItem and Save operate on.
        /// </summary>
        CalibrationToolType SelectedToolType { get; set; }


        #endregion  Public Propeties

        #region  Public Methods

        /// <summary>
        /// Prepares the selected item for the function, such as a new, edited or deleted record.
        /// </summary>
        void UpdateSelectedItem(CalibrationToolManagmentDataFunction function, CalibrationToolType toolType);

        /// <summary>
        /// True if records of this tool type exist.
        /// </summary>
        bool HasCalibrationToolType(CalibrationToolType toolType);

        #endregion Public Methods
    }
}
