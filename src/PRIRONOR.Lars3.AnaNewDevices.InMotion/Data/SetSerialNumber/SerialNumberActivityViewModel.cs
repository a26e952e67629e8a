using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.ModifyData;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.SetSerialNumber
{
    /// <summary>
    ///     Class for MVVM
    /// </summary>
    /// <seealso cref="PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.ModifyData.InMotionModifyDataActivityViewModel" />
    public class SerialNumberActivityViewModel : InMotionModifyDataActivityViewModel
    {
        private SerialNumberActivity _activity;

        protected override string InstructionText => CommonBaseClassesText.SerialNumberInstruction;

        /// <summary>
        ///     Gets a value indicating whether this instance should show the reset button.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance should show reset button; otherwise, <c>false</c>.
        /// </value>
        public override bool ShowResetButton => false;
        /// <summary>
        /// current serial number
        /// </summary>
        public string CurrentSerialNumber => _activity.CurrentSerialNumber;


        #region Serial Number Properties
        /// <summary>
        /// SerialNumber Property for the MVVM
        /// </summary>
        public string SerialNumber
        {
            // The value is read from and written to the activity property registered in the
            // constructor. The registration uses this property's name, so the activity property
            // must keep the same name.
            get { return GetProperty<string>(nameof(SerialNumber)); }
            set
            {
                SetProperty(nameof(SerialNumber), value);
                // Proceed is re-evaluated after every edit so the command follows the entered
                // value.
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion
        /// <summary>
        ///     Initializes a new instance of the <see cref="SerialNumberActivityViewModel" /> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public SerialNumberActivityViewModel(SerialNumberActivity activity) : base(activity)
        {
            _activity = activity;
            // Registration must happen in the constructor, before the view reads or writes
            // SerialNumber.
            RegisterProperty<string>(_activity, nameof(SerialNumber));
        }
    }
}
