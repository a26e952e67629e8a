namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.LoadMinWeigh
{
    /// <summary>
    /// A min-weigh method slot of the AX/MX/UMX balances, with their expansion factors.
    /// </summary>
    public class MinWeighData : TigrisBalances.LoadMinWeigh.MinWeighData<ExpansionFactor>
    {
        private bool _isSelected;

        public MinWeighData()
        {
        }

        /// <summary>
        /// Whether the slot is the one picked in the screen's method list (its radio button).
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected)
                {
                    return;
                }

                _isSelected = value;
                RaisePropertyChanged();
            }
        }

        public MinWeighData(string methodName, string tare1, string smallestNetWeight1, string tare2, string smallestNetWeight2,
            string tare3, string smallestNetWeight3, string weighingTolerance)
            : base(methodName, tare1, smallestNetWeight1, tare2, smallestNetWeight2, tare3, smallestNetWeight3, weighingTolerance)
        {
        }
    }

    /// <summary>
    /// Load min-weigh settings over the AX/MX/UMX method slots.
    /// </summary>
    public class LoadMinWeighDataSettings : TigrisBalances.LoadMinWeigh.LoadMinWeighDataSettings<MinWeighData>
    {
    }
}
