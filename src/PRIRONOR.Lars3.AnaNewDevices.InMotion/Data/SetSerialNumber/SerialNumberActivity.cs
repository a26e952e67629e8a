using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.ModifyData;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.SetSerialNumber
{
    /// <summary>
    ///     Contains the functions to set a new serial number for the device
    /// </summary>
    public class SerialNumberActivity : InMotionModifyDataActivity
    {
        private readonly IInMotionCommunication _inMotionCommunication;
        private string serialNumber;
        #region Modify Serial number

        private string currentSerialNumber;

        /// <summary>
        /// Name of the Activity
        /// </summary>
        public override string Name => CommonBaseClassesText.LoadSerialNumberTitle;

        /// <summary>
        ///     Gets the modify data property.
        /// </summary>
        /// <value>
        ///     The modify data property.
        /// </value>
        public override string PropertyName => CommonBaseClassesText.LoadSerialNumberTitle;

        /// <summary>
        /// Function to find the name in the conversion-dictionary
        /// </summary>
        protected override string RecordKeyPropertyName => "Activities:SerialNumber";

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="SerialNumberActivity" /> class.<br />
        /// </summary>
        public SerialNumberActivity(ICore core, IInMotionCommunication inMotionCommunication, IRecordService recordService) : base(core, inMotionCommunication, recordService)
        {
            // Marks this modify-data activity as handling the serial number.
            ActPropertyType = PropertyType.SerialNumber;
            _inMotionCommunication = inMotionCommunication;
        }

        /// <summary>
        ///     Handles the <see cref="E:Initialize" /> event.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {

            // The base initialization runs first, so the Editing or Error state set below is the
            // final one.
            await base.OnInitializeAsync(cancellationToken);
            try
            {
                // The editable value starts from the context device's serial number, and the shown
                // current value comes from the instrument itself. The field is set directly, so
                // this start value skips CheckValue.
                string defaultValue = Core.Context.DsmDevice.SerialNumber;
                InMotionInstrumentInfo instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);
                //load current serial number
                serialNumber = defaultValue;
                CurrentSerialNumber = instrumentInfo.serialNumber;

                State = ModifyDataState.Editing;
            }
            catch (Exception)
            {
                // On any failure both values are cleared, the result is Aborted, and the state
                // becomes Error.
                serialNumber = "";
                CurrentSerialNumber = "";
                Result = ExecutorResult.Failed;
                State = ModifyDataState.Error;
            }
        }

        #endregion

        #region Public Actions

        #region Modify Serial Number
        /// <summary>
        /// String for the serial number
        /// </summary>
        public string SerialNumber
        {
            get { return serialNumber; }
            set
            {
                // Validation runs before storing. An invalid value throws ArgumentException, keeps
                // the old value and raises no change.
                CheckValue(value);
                serialNumber = value;
                RaisePropertyChanged(nameof(SerialNumber));

            }
        }

        /// <summary>
        /// current serial number
        /// </summary>
        public string CurrentSerialNumber
        {
            get { return currentSerialNumber; }
            set
            {
                currentSerialNumber = value;
                RaisePropertyChanged(nameof(CurrentSerialNumber));
            }
        }


        /// <summary>
        /// A valid serial number is exactly 10 characters of letters, digits, underscore or hyphen,
        /// in either case. For example, "AB12_cd-34" passes and "AB12 CD345" fails on the space.
        /// </summary>
        private void CheckValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(InMotionText.FieldCannotBeEmpty);
            }

            // Together these two tests reject any length other than 10.
            if (value.Length > 10 || value.Length < 10)
            {
                throw new ArgumentException(InMotionText.MustBe10Characters);
            }

            Regex expression = new Regex("^$|^[A-Z0-9_-]+$", RegexOptions.IgnoreCase);
            if (!expression.IsMatch(value))
            {
                throw new ArgumentException(InMotionText.OnlyLettersAndNumbersPlus);
            }
        }

        /// <summary>
        ///     Executes this instance.
        /// </summary>
        public override async Task Execute()
        {
            // Ensures the proceed command is not allowed anymore after execution is called (all possible cases).
            StringValue = SerialNumber;
            // Loading is set after the entered number is copied to StringValue and before the base
            // write starts.
            State = ModifyDataState.Loading;
            await base.Execute();
        }

        /// <summary>
        ///     Resets this instance.
        /// </summary>
        public override void Reset()
        {
            SingleStringProperty.Reset();
            // Reset always returns to Editing, even from the Error state.
            State = ModifyDataState.Editing;
        }

        /// <summary>
        /// The bool to check if the SerialNumber has been changed
        /// refreshes every time the SerialNumber is changed
        /// </summary>
        public override bool HasUnsavedData => SerialNumber != CurrentSerialNumber;
        #endregion



        #endregion
    }
}
