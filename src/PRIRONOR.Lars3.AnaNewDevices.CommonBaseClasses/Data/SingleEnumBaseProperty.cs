using System;
using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
    /// <summary>
    /// Stores information about a validatable enum based system and user property. The view binds
    /// the offered members to <see cref="EnumList"/> and the choice to <see cref="NewSelectedValue"/>.
    /// </summary>
    public abstract class SingleEnumBaseProperty : SingleStringBaseProperty
    {
        private readonly EnumBaseProperty _property;

        /// <summary>
        /// Gets the members offered for selection.
        /// </summary>
        public ObservableCollection<Enum> EnumList
        {
            get { return _property.EnumList; }
        }

        /// <summary>
        /// Gets a value whether the property is shown.
        /// </summary>
        public bool IsVisible
        {
            get { return _property.IsVisible; }
        }

        /// <summary>
        /// Gets or sets the selected member.
        /// </summary>
        public Enum NewSelectedValue
        {
            get => GetProperty<Enum>();
            set
            {
                SetProperty(nameof(NewSelectedValue), value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleEnumBaseProperty"/> class.
        /// </summary>
        /// <param name="property">The wrapped property.</param>
        protected SingleEnumBaseProperty(EnumBaseProperty property) : base(property)
        {
            _property = property;
            // NewSelectedValue is backed by the model property registered here.
            RegisterProperty<Enum>(_property, nameof(NewSelectedValue));
        }
    }
}
