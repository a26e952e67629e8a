namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    /// <summary>
    /// One type data set of a balance model: its type data number and kind.
    /// </summary>
    public class TypeDataSet
    {
        public TypeDataSet(BalanceModel balanceModel, TypeDataSetKey key, Tdnr tdnr)
        {
            BalanceModel = balanceModel;
            Key = key;
            Tdnr = tdnr;
        }

        public BalanceModel BalanceModel { get; }

        public TypeDataSetKey Key { get; }

        public Tdnr Tdnr { get; }

        public override string ToString()
        {
            return Tdnr?.ToString();
        }
    }
}
