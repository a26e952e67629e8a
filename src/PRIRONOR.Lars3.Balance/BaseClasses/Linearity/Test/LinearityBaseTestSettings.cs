/*
 * Holds the editable settings of a linearity test, seeded from an ILinearitySpecification and
 * validated against it on each change. Assigning Specification copies its defaults into the fields
 * without raising notifications, and it must happen before the weight setters, which read the
 * specification. ResetToDefaults later restores those defaults, and HasModifications compares the
 * current values with them. Setters raise PropertyChanged only when the value actually changes.
 */
using System;
using PRIRONOR.Lars3.Balance.BaseClasses.Test;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test
{
    public class LinearityBaseTestSettings : TestBaseSettings, ILinearityTestSettings
    {
        private Unit _measurementUnit = Unit.None;

        protected Weight _maxCapacity;

        /// <summary>
        /// Keeps the specification's reference weight as the default test weight, so
        /// HasModifications can tell whether TestWeight was edited.
        /// </summary>
        protected Weight _referenceWeight;

        protected Weight _testWeight;

        protected Weight _tolerance;

        private bool _absolute;

        protected string _remarks;

        private ILinearitySpecification _specification;

        #region Getters and Setters

        public ILinearitySpecification Specification
        {
            get { return _specification; }
            // The specification must not be null, because it is dereferenced at once. The test
            // weight starts at the reference weight and remarks are emptied, with no change
            // notifications raised.
            set
            {
                _specification = value;
                _measurementUnit = _specification.Unit;
                _referenceWeight = _specification.ReferenceWeight;
                _testWeight = _referenceWeight;
                _tolerance = _specification.Tolerance;
                _maxCapacity = _specification.MaxCapacity;
                _absolute = _specification.Absolute;
                _remarks = "";
            }
        }

         public virtual Weight TestWeight
        {
            get
            {
                return _testWeight;
            }

            set
            {
                // Checks run in order: at most 9 decimals, above zero, then between 16.6 % and 50
                // % of the specification's maximum capacity, not of the MaxCapacity setting.
                // Example: a maximum capacity of 200 g allows 33.2 g to 100 g.
                if (value.Decimals > 9)
                {
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxDecimals, Weight.DecimalsInUnit(9, MeasurementUnit)));
                }
                if (value <= Weight.Zero)
                {
                    throw new ArgumentException(Text.ValueCannotBeZeroOrNegative);
                }
                if (value.Gram < _specification.MaxCapacity.Gram * 16.6M / 100 || value.Gram > _specification.MaxCapacity.Gram * 50M / 100)
                {
                    throw new BalanceCapacityException(Text.ValueMustBeBetween16And50Percent);
                }
                if (value != _testWeight)
                {
                    _testWeight = value;
                    RaisePropertyChanged("TestWeight");
                }
            }
        }
       
        public virtual Weight MaxCapacity
        {
            get { return _maxCapacity; }

            set 
            {
                // Validation runs only when the value differs, so assigning the current value
                // never throws. The value must have at most 9 decimals, must not be negative and
                // must not exceed Capacity1. The ranges hint is appended only while MaxCapacity is
                // still null and a second capacity exists.
                if (value != _maxCapacity)
                {
                    if (value.Decimals > 9)
                    {
                        throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxDecimals, Weight.DecimalsInUnit(9, MeasurementUnit)));
                    }
                    if (value < Weight.Zero)
                    {
                        throw new ArgumentException(Text.ArgumentExceptionWeightCannotBeNegative);
                    }
                    if (value > _specification.Capacity1)
                    {
                        if (MaxCapacity == null && _specification.Capacity2 != null)
                        {
                            throw new BalanceCapacityException(
                            string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity,
                            _specification.Capacity1.ToString(_specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(_specification.Unit))
                            + Text.MakeSureRangesAreCorrectInDsmDeviceConfig);
                        }
                        else
                        {
                            throw new BalanceCapacityException(
                            string.Format(Text.BalanceCapacityExceptionWeightCannotExceedCapacity,
                            _specification.Capacity1.ToString(_specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(_specification.Unit)));
                        }
                    }
                    _maxCapacity = value;
                    RaisePropertyChanged("MaxCapacity");
                }
            }
        }
        
        public virtual Weight Tolerance
        {
            get { return _tolerance; }
            set 
            {
                // Bounded the same way as MaxCapacity: at most 9 decimals, not negative and not
                // above Capacity1, checked only on change.
                if (value != _tolerance)
                {
                    if (value.Decimals > 9)
                    {
                        throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxDecimals, Weight.DecimalsInUnit(9, MeasurementUnit)));
                    }
                    if (value < Weight.Zero)
                    {
                        throw new ArgumentException(Text.ArgumentExceptionWeightCannotBeNegative);
                    }
                    if (value > _specification.Capacity1)
                    {
                        if (Tolerance == null && _specification.Capacity2 != null)
                        {
                            throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionToleranceCannotExceedCapacity,
                                _specification.Capacity1.ToString(_specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(_specification.Unit))
                                + Text.MakeSureRangesAreCorrectInDsmDeviceConfig);
                        }
                        else
                        {
                            throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionToleranceCannotExceedCapacity,
                                _specification.Capacity1.ToString(_specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(_specification.Unit)));
                        }
                    }
                    _tolerance = value;
                    RaisePropertyChanged("Tolerance");
                }
            }
        }

        public bool Absolute
        {
            get { return _absolute; }

            set
            {
                if (value != _absolute)
                {
                    _absolute = value;
                    RaisePropertyChanged("Absolute");
                }
            }
        }

        public Unit MeasurementUnit
        {
            get { return _measurementUnit; }
            set 
            {
                if (value != _measurementUnit)
                {
                    _measurementUnit = value;
                    RaisePropertyChanged("MeasurementUnit");
                }
            }
        }

        public string Remarks
        {
            get { return _remarks; }
            set
            {
                // Null, empty and a single space are rejected, but other blank strings pass, and
                // more than 300 characters is rejected. The empty default set by Specification and
                // ResetToDefaults bypasses these checks.
                if (string.IsNullOrEmpty(value) || value == " ")
                {
                    throw new ArgumentException(Text.ArgumentExceptionNotEmptyOrSpace);
                }
                if (value.Length > 300)
                {
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, 300));
                }
                if (value != _remarks)
                {
                    _remarks = value;
                    RaisePropertyChanged("Remarks");
                }
            }
        }

        public decimal TestWeightD
        {
            get
            {
                Weight deviation;
                // Readability decimals for the test weight: D2 applies when a second range exists
                // and the test weight falls within Capacity2; otherwise D1 applies.
                if (_specification.Capacity2 != null && TestWeight <= _specification.Capacity2)
                {
                    deviation = _specification.D2;
                }
                else
                {
                    deviation = _specification.D1;
                }

                return deviation.Decimals;
            }
        }

        #endregion
 
        public virtual void ResetToDefaults()
        {
            // Setting the unit first means validation messages from the weight setters below use
            // the specification's unit. The test weight is written to the field, so the reference
            // weight is restored even if it lies outside the 16.6–50 % band, and its notification
            // is raised by hand. Tolerance and capacity go through their validating setters, and
            // remarks are cleared without notification.
            MeasurementUnit = _specification.Unit;
            _testWeight = _specification.ReferenceWeight;
            RaisePropertyChanged("TestWeight");
            Tolerance = _specification.Tolerance;
            MaxCapacity = _specification.MaxCapacity;
            Absolute = _specification.Absolute;
            _remarks = "";
        }


        public virtual bool HasModifications
        {
            get
            {
                // Compares in grams against the specification values, excluding Remarks;
                // TestWeight is compared with the reference weight kept when Specification was
                // assigned.
                if (TestWeight.Gram != _referenceWeight.Gram)
                {
                    return true;
                }
                if (Tolerance.Gram != Specification.Tolerance.Gram)
                {
                    return true;
                }
                if (MaxCapacity.Gram != Specification.MaxCapacity.Gram)
                {
                    return true;
                }
                if (Absolute != Specification.Absolute)
                {
                    return true;
                }
                if (MeasurementUnit != Specification.Unit)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
