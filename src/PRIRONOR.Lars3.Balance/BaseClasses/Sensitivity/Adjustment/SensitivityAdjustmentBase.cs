/*
 * Holds the shared state of one sensitivity adjustment that the activity observes: the current
 * step state, the result, an error type and a result text, while subclasses supply Execute and the
 * mode switch. Subclasses feed device responses into OnNewResponse, which turns them into State
 * changes. Every State assignment raises PropertyChanged, and that is how the activity learns of
 * each step.
 */
using PRIRONOR.Lars3.Balance.Weighing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Properties;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment
{
    //base class for sensitivity adjustment in all modes
    public abstract class SensitivityAdjustmentBase : ObservableObject, ISensitivityAdjustmentBase, INotifyPropertyChanged, ISharedExtension
    {
        private SensitivityAdjustmentState _state;
        private readonly IBalance _balance;
        private readonly IBalanceModeManager _balanceModeManager;
        /// <summary>
        /// Error type that the activity reads through ErrorType() to label closed steps; subclasses
        /// set it only through the write-only TypeOfError.
        /// </summary>
        private EErrorType _typeOfError;

        public abstract Task Execute(CancellationToken cancellationToken);

        public abstract Task EnsureModeAsync(CancellationToken cancellationToken);
        public virtual bool HasResult => true;

        public SensitivityAdjustmentState State
        {
            get
            {
                return _state;
            }
            set
            {
                // Raises PropertyChanged even when the value is unchanged; the activity's step log
                // filters repeated states itself.
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        protected IBalance Balance => _balance;
        protected IBalanceModeManager BalanceModeManager => _balanceModeManager;
        public ExecutorResult Result { get; protected set; }

        public EErrorType ErrorType()
        {
            return _typeOfError;
        }

        protected EErrorType TypeOfError { set => _typeOfError = value; }

        /// <summary>
        /// this is not the absolut value of the result value, but the difference to the expectation
        /// </summary>
        public string ResultString { get; set; } = string.Empty;

        public Weight ReferenceWeight { get; set; }

        /// <summary>
        /// Both dependencies are required; a null throws ArgumentNullException.
        /// </summary>
        public SensitivityAdjustmentBase(IBalance balance, IBalanceModeManager balanceModeManager)
        {
            if (balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }

            if (balanceModeManager == null)
            {
                throw new ArgumentNullException(nameof(balanceModeManager));
            }

            _balanceModeManager = balanceModeManager;
            _balance = balance;
        }

        /// <summary>
        /// Field 2 selects the case: C stores field 5 as ResultString and moves to
        /// TakingMeasurement, D moves to TakingMeasurement, R picks a load step, and any other
        /// value throws ArgumentOutOfRangeException. The list must hold enough fields for the
        /// chosen case.
        /// </summary>
        protected virtual void OnNewResponse(IReadOnlyList<string> data)
        {
            switch (data[2])
            {
                case "C":
                    ResultString = data[5];
                    State = SensitivityAdjustmentState.TakingMeasurement;
                    break;
                case "D":
                    State = SensitivityAdjustmentState.TakingMeasurement;
                    break;
                case "R":
                    {
                        // Field 1 equal to 1 with an empty field 4 gives PushInternalWeight.
                        // Otherwise field 1 is parsed as an integer, which throws on non-numeric
                        // text: even values unload, odd values load, and an empty field 4 picks
                        // the internal weight. Example: 2 with an empty field 4 gives
                        // UnloadingInternalWeight, and 3 with a non-empty field 4 gives
                        // LoadExternalWeight.
                        if ((data[1] == "1") && (data[4] == string.Empty))
                        {
                            State = SensitivityAdjustmentState.PushInternalWeight;
                        }
                        else if (int.Parse(data[1]) % 2 == 0)
                        {
                            State = data[4] == string.Empty ? SensitivityAdjustmentState.UnloadingInternalWeight : SensitivityAdjustmentState.UnloadExternalWeight;
                        }
                        else
                        {
                            State = data[4] == string.Empty ? SensitivityAdjustmentState.LoadingInternalWeight : SensitivityAdjustmentState.LoadExternalWeight;
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Subclasses can override this to hide the step list; the activity's ShowMeasurements
        /// returns this value unchanged.
        /// </summary>
        public virtual bool ShowMeasurements => true;

    }
}
