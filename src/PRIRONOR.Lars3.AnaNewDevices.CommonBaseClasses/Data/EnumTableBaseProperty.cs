using System;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
    /// <summary>
    /// Stores information of an observable table enum based data property. Only used by the ViewModel.
    /// </summary>
    public abstract class EnumTableBaseProperty : EnumBaseProperty
    {
        /// <summary>
        /// Gets the table title.
        /// </summary>
        public string TableTitle { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumTableBaseProperty"/> class.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="tableTitle">The table title of the property.</param>
        /// <param name="enumDefaultSelectedValue">The default selected value.</param>
        /// <param name="isVisible">True if the property should be visible, false otherwise.</param>
        public EnumTableBaseProperty(string propertyName, string tableTitle, Enum enumDefaultSelectedValue, bool isVisible = true) : base(propertyName, enumDefaultSelectedValue, isVisible)
        {
            // Only stores the title. The enum value and visibility are handled by the base class.
            TableTitle = tableTitle;
        }
    }
}
