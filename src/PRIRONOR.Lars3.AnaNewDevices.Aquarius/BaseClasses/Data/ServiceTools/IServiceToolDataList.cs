using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ServiceTools
{
    /// <summary>
    /// <para>
    /// Provides a list of properties to update that contains information about devices available for the system.
    /// </para>
    /// <para>
    /// Implements the <see cref="INotifyPropertyChanged"/>.
    /// </para>
    /// </summary>
    public interface IServiceToolDataList : INotifyPropertyChanged, IUniqueExtension
    {
        #region  Public Propeties

        /// <summary>
        /// <para>
        /// Gets a value of whether this instance and all data items that it manages has any validation errors.
        /// </para>
        /// </summary>
        /// <value><c>True</c> if any error is detected; otherwise, <c>false</c>.</value>
        bool HasErrors { get; }

        /// <summary>
        /// True while edits exist that Save has not yet persisted.
        /// </summary>
        bool HasUnsavedData { get; }

        #endregion  Public Propeties

        #region  Public Methods

        /// <summary>
        /// Loads the tool data before any editing; call this before Save or Delete.
        /// </summary>
        void InitializeData();

        /// <summary>
        /// Persists the current edits; HasErrors should be checked first.
        /// </summary>
        void Save();

        /// <summary>
        /// Removes the selected tool record from storage.
        /// </summary>
        void Delete();

        #endregion Public Methods

    }
}
