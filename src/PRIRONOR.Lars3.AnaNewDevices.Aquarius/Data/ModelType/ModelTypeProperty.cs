using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ModelType
{
    /// <summary>
    /// Instrument Type property
    /// </summary>
    public class ModelTypeProperty : EnumBaseProperty
    {
        /// <summary>
        /// The expression body builds a new collection on every read, so changes made to a returned
        /// list are not kept.
        /// </summary>
        private ObservableCollection<Enum> _aquariusModelList => new ObservableCollection<Enum>
        {
            AquariusModel.EvaV1,
            AquariusModel.EvaV3,
        };

        /// <inheritdoc />
        public override ObservableCollection<Enum> EnumList => _aquariusModelList;

        /// <inheritdoc />
        public override string NewValue
        {
            get => base.NewValue;
            set
            {
                // An enum name is converted to its model string. Any other text is passed through
                // unchanged and then checked as it is.
                var newConvertible = Enum.TryParse(value, out AquariusModel aquariusEnumValue)
                    ? AquariusConstants.AquariusModelType[aquariusEnumValue]
                    : value;

                // Checked before assigning, so a rejected value leaves the previous NewValue in
                // place.
                CheckValue(newConvertible);

                base.NewValue = newConvertible;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelTypeProperty"/> class.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="defaultValue">The default value an Aquarius should have.</param>
        /// <param name="currentValue">The current instument type on the device.</param>
        public ModelTypeProperty(
            string propertyName,
            AquariusModel defaultValue,
            string currentValue)
            : base(propertyName, defaultValue, isVisible: true)
        {
            CurrentValue = currentValue;
        }

        /// <summary>
        /// Returns to the default model, entered through <see cref="NewValue"/> so that the value
        /// is held in the form the device stores it ("EVA V3", not the enum name).
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            NewValue = DefaultValue;
        }

        /// <inheritdoc />
        public override void UpdateNewSelectedValue(string stringValue)
        {
            // Text that does not parse as a model leaves the selection unchanged.
            if (Enum.TryParse(stringValue, out AquariusModel selectedAquariusModel))
            {
                NewSelectedValue = selectedAquariusModel;
            }
        }

        /// <inheritdoc />
        protected override void CheckValue(string value)
        {
            // Only the type already on the device can be loaded; any other value is rejected. A
            // device without a model type accepts any model (see LoadModelTypeActivity).
            if (!string.IsNullOrEmpty(CurrentValue) && value != CurrentValue)
            {
                throw new ArgumentException(AquariusText.LoadingThisTypeNotAllowed);
            }
        }
    }
}
