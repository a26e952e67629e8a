namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity
{
    using PRIRONOR.Lars3.Balance.Weighing;
    using PRIRONOR.Lars3.Properties;
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// <see cref="EccentricityBaseMeasurement"/> describes a measurement step in the tolerance measurement.
    /// </summary>
    public class EccentricityBaseMeasurement : ObservableObject
    {
        #region Members
        private EnumStepState _stepState;
        #endregion

        #region Internal enums

        public enum EnumStepState
        {
            None,
            InProgress,
            Done,
            Timeout,
            Canceled,
            Aborted,
            Failed,
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the test weight weighing.
        /// </summary>
        public IWeightSample TestWeightWeighing
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets or sets the step status.
        /// </summary>
        public EnumStepState StepState
        {
            set { _stepState = value; RaisePropertyChanged("StepState"); }
            get { return _stepState; }
        }

        /// <summary>
        /// Gets the position.
        /// </summary>
        public int Position
        {
            get; set;
        }

        /// <summary>
        /// Gets the measurement weight.
        /// </summary>
        public Weight MeasurementWeight
        {
            get; set;
        }

        /// <summary>
        /// Gets the value of the tolerance check.
        /// </summary>
        public Weight Deviation
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the timestamp of this measurement.
        /// </summary>
        public DateTime? Timestamp
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the display unit, which is set when <see cref="TestWeightWeighing"/> is set.
        /// </summary>
        public Unit DisplayUnit
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets a boolean flag which indicates if a measurement is finished.
        /// </summary>
        public bool IsFinished
        {
            // Done, Failed, Canceled and Aborted count as finished; None, InProgress and Timeout
            // do not, so a timed-out step is still treated as open.
            get { return StepState == EnumStepState.Done || StepState == EnumStepState.Failed || StepState == EnumStepState.Canceled || StepState == EnumStepState.Aborted; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EccentricityBaseMeasurement"/> class.
        /// </summary>
        /// <param name="position">The position.</param>
        internal EccentricityBaseMeasurement(int position)
        {
            // A new measurement starts as InProgress, not None; None is only reached through
            // ClearMeasurement.
            StepState = EnumStepState.InProgress;
            Position = position;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Sets the weight and checks if the measurement is successful.
        /// </summary>
        /// <param name="testWeightWeighing">The test weight weighing.</param>
        /// <param name="referenceWeight">The reference weight.</param>
        /// <param name="toleranceWeight">The tolerance weight.</param>
        internal virtual void SetTestWeightWeighing(IWeightSample testWeightWeighing, Weight referenceWeight, Weight toleranceWeight)
        {
            // The sample is dereferenced right after this, so a null sample throws here even
            // though the timestamp below checks for null.
            TestWeightWeighing = testWeightWeighing;
            MeasurementWeight = TestWeightWeighing.Reading;
            DisplayUnit = TestWeightWeighing.DisplayUnit;
            if (referenceWeight != null)
            {
                // Deviation is the absolute difference in grams, rounded to the reference's
                // decimals. Example: reference 200.0012 g, reading 199.9987 g gives 0.0025 g.
                Deviation = new Weight(Math.Abs(referenceWeight.Gram - TestWeightWeighing.Reading.Gram), referenceWeight.Decimals);
                // A deviation equal to the tolerance still passes; only a strictly larger one
                // marks the step Failed.
                StepState = Deviation > toleranceWeight ? EnumStepState.Failed : EnumStepState.Done;
            }
            else
            {
                // Without a reference weight there is nothing to compare against, so the step is
                // accepted as Done with no deviation.
                Deviation = null;
                StepState = EnumStepState.Done;
            }

            Timestamp = (testWeightWeighing != null) ? DateTime.Now : null;
            // All bound properties change together, so one notification refreshes the whole row
            // instead of one per property.
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Clears the measurement.
        /// </summary>
        internal virtual void ClearMeasurement()
        {
            // DisplayUnit and Position are kept, so a cleared step keeps its slot and last unit.
            TestWeightWeighing = null;
            MeasurementWeight = null;
            Deviation = null;
            StepState = EnumStepState.None;
            Timestamp = null;
            RaiseAllPropertiesChanged();
        }
        #endregion
    }
}
