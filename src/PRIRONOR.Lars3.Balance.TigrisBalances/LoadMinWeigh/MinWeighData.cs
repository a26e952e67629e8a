using System;
using System.Globalization;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh
{
    /// <summary>
    /// One min-weigh method slot of the balance: its name, weighing tolerance and expansion
    /// factor, up to three ranges (tare limit and smallest net weight each) and its weighing
    /// settings. Values are kept as the texts the user edits; <see cref="GetDecimalValue"/> turns
    /// them into numbers for the balance.
    /// </summary>
    /// <typeparam name="TExpansionFactor">The expansion factor enum of the family, ordered 1s, 2s, 3s.</typeparam>
    public class MinWeighData<TExpansionFactor> : ObservableObject where TExpansionFactor : struct, Enum
    {
        private int _id;
        private string _methodName;
        private string _weighingTolerance;
        private string _tare1, _tare2, _tare3;
        private string _smallestNetWeight1, _smallestNetWeight2, _smallestNetWeight3;
        private int _rangeCount;
        private TExpansionFactor _selectedExpansionFactor;

        /// <summary>
        /// An unused slot: no name, no ranges set.
        /// </summary>
        public MinWeighData()
            : this(string.Empty, "0", "0", "0", "0", "0", "0", "0.0")
        {
        }

        /// <summary>
        /// A slot as read from the balance: the method name, the tare limit and smallest net weight
        /// of the three ranges and the weighing tolerance in percent.
        /// </summary>
        public MinWeighData(string methodName, string tare1, string smallestNetWeight1, string tare2, string smallestNetWeight2,
            string tare3, string smallestNetWeight3, string weighingTolerance)
        {
            _methodName = methodName ?? string.Empty;
            _tare1 = tare1;
            _smallestNetWeight1 = smallestNetWeight1;
            _tare2 = tare2;
            _smallestNetWeight2 = smallestNetWeight2;
            _tare3 = tare3;
            _smallestNetWeight3 = smallestNetWeight3;
            _weighingTolerance = weighingTolerance;
            _rangeCount = CountRanges();
            WeighingSettings = new WeighingSetting();
        }

        /// <summary>
        /// Method number on the balance, starting at 1; 0 stands for no balance slot.
        /// </summary>
        public int Id
        {
            get => _id;
            set { _id = value; RaisePropertyChanged(); }
        }

        public string MethodName
        {
            get => _methodName;
            set { _methodName = value ?? string.Empty; RaisePropertyChanged(); RaisePropertyChanged(nameof(ShowData)); }
        }

        /// <summary>
        /// Weighing tolerance in percent, e.g. "0.10".
        /// </summary>
        public string WeighingTolerance
        {
            get => _weighingTolerance;
            set { _weighingTolerance = value; RaisePropertyChanged(); }
        }

        public TExpansionFactor SelectedExpansionFactor
        {
            get => _selectedExpansionFactor;
            set { _selectedExpansionFactor = value; RaisePropertyChanged(); }
        }

        public decimal MaxCapacity { get; set; }

        public WeighingSetting WeighingSettings { get; set; }

        /// <summary>
        /// Number of ranges in use (1 to 3).
        /// </summary>
        public int RangeCount
        {
            get => _rangeCount;
            set { _rangeCount = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// True for a slot that holds a method (it has a name).
        /// </summary>
        public bool ShowData => !string.IsNullOrEmpty(MethodName);

        public string Tare1 { get => _tare1; set { _tare1 = value; RaisePropertyChanged(); RaisePropertyChanged(nameof(FromValue2)); } }

        public string Tare2 { get => _tare2; set { _tare2 = value; RaisePropertyChanged(); RaisePropertyChanged(nameof(FromValue3)); } }

        public string Tare3 { get => _tare3; set { _tare3 = value; RaisePropertyChanged(); } }

        public string SmallestNetWeight1 { get => _smallestNetWeight1; set { _smallestNetWeight1 = value; RaisePropertyChanged(); } }

        public string SmallestNetWeight2 { get => _smallestNetWeight2; set { _smallestNetWeight2 = value; RaisePropertyChanged(); } }

        public string SmallestNetWeight3 { get => _smallestNetWeight3; set { _smallestNetWeight3 = value; RaisePropertyChanged(); } }

        /// <summary>
        /// The first range starts at zero; each further range starts where the range before ends
        /// (its tare limit).
        /// </summary>
        public string FromValue1 => "0";

        public string FromValue2 => Tare1;

        public string FromValue3 => Tare2;

        /// <summary>
        /// The expansion factor as the balance expects it in front of the tolerance: "1s", "2s" or "3s".
        /// </summary>
        public string GetSelectedExpansionFactorForCommand()
        {
            return (Convert.ToInt32(SelectedExpansionFactor) + 1).ToString(CultureInfo.InvariantCulture) + "s";
        }

        /// <summary>
        /// A value text as entered (decimal separator of the current culture or ".") as a number;
        /// an empty text is zero.
        /// </summary>
        public decimal GetDecimalValue(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return decimal.Zero;
            }

            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return decimal.Parse(value.Trim().Replace(separator, "."), NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Takes over the values of a slot read again from the balance; the Id stays.
        /// </summary>
        public void UpdateValues(MinWeighData<TExpansionFactor> data)
        {
            MethodName = data.MethodName;
            WeighingTolerance = data.WeighingTolerance;
            SelectedExpansionFactor = data.SelectedExpansionFactor;
            Tare1 = data.Tare1;
            Tare2 = data.Tare2;
            Tare3 = data.Tare3;
            SmallestNetWeight1 = data.SmallestNetWeight1;
            SmallestNetWeight2 = data.SmallestNetWeight2;
            SmallestNetWeight3 = data.SmallestNetWeight3;
            RangeCount = data.RangeCount;
            MaxCapacity = data.MaxCapacity;
            WeighingSettings = data.WeighingSettings;
        }

        /// <summary>
        /// Range 1 always counts; ranges 2 and 3 count when they have a tare limit or a smallest net
        /// weight other than zero.
        /// </summary>
        private int CountRanges()
        {
            if (IsSet(_tare3) || IsSet(_smallestNetWeight3))
            {
                return 3;
            }

            return IsSet(_tare2) || IsSet(_smallestNetWeight2) ? 2 : 1;
        }

        private bool IsSet(string value)
        {
            decimal number;
            return !string.IsNullOrWhiteSpace(value)
                   && decimal.TryParse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out number)
                   && number != decimal.Zero;
        }
    }

    /// <summary>
    /// A min-weigh method slot with the expansion factors k1, k2, k3.
    /// </summary>
    public class MinWeighData : MinWeighData<ExpansionFactor>
    {
        public MinWeighData()
        {
        }

        public MinWeighData(string methodName, string tare1, string smallestNetWeight1, string tare2, string smallestNetWeight2,
            string tare3, string smallestNetWeight3, string weighingTolerance)
            : base(methodName, tare1, smallestNetWeight1, tare2, smallestNetWeight2, tare3, smallestNetWeight3, weighingTolerance)
        {
        }
    }
}
