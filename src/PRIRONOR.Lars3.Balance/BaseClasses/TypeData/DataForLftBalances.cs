using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    /// <summary>
    /// The settings an approved (legal for trade) balance allows, read from its type data: the
    /// element of the balance's type data number and the values of its XP entries.
    /// </summary>
    public class DataForLftBalances
    {
        private readonly ITypeDataStore _typeDataStore;
        private readonly IBalanceInfo _balanceInfo;
        private readonly IBalanceModelDecomposer _decomposer;
        private readonly IBalance _balance;

        public DataForLftBalances(ITypeDataStore typeDataStore, IBalanceInfo balanceInfo, IBalanceModelDecomposer decomposer, IBalance balance)
        {
            if (typeDataStore == null)
            {
                throw new ArgumentNullException(nameof(typeDataStore));
            }

            if (balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }

            _typeDataStore = typeDataStore;
            _balanceInfo = balanceInfo;
            _decomposer = decomposer;
            _balance = balance;
        }

        /// <summary>
        /// The element of the given type that the type data number of the balance selects; for a
        /// modular balance that of its bridge.
        /// </summary>
        public async Task<TypeDataElement> GetDataForLftBalances(TypeDataElementType type, CancellationToken cancellationToken)
        {
            _typeDataStore.Initialize();

            var modularBalance = _balance as IModularBalance;
            Tdnr tdnr = modularBalance != null
                ? await modularBalance.GetBridgeTdnrAsync(cancellationToken)
                : await ((ICompactBalance)_balance).GetTdnrAsync(cancellationToken);

            var part = (int)type;
            if (tdnr == null || tdnr.Parts.Length <= part)
            {
                throw new InvalidOperationException("The type data number of the balance has no " + type + " part.");
            }

            return _typeDataStore.GetTypeDataElement(type, tdnr.Parts[part]);
        }

        /// <summary>
        /// The field at the given index of the first command of the element that starts with xp,
        /// e.g. 1 from "XP0348 0 1" at index 2.
        /// </summary>
        public int GetIntDataFromXpEntry(TypeDataElement element, string xp, int index)
        {
            return int.Parse(GetField(element, xp, index), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The field at the given index as a weight in gram.
        /// </summary>
        public Weight GetWeightDataFromXpEntry(TypeDataElement element, string xp, int index)
        {
            return new Weight(decimal.Parse(GetField(element, xp, index), NumberStyles.Number, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The units of a unit bitset as the type data holds it (XP0320).
        /// </summary>
        public IEnumerable<Unit> UnitsFromFile(uint bitset)
        {
            return Converter.UnitsFromBitset(bitset);
        }

        private static string GetField(TypeDataElement element, string xp, int index)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            var command = element.Commands.FirstOrDefault(c => c.StartsWith(xp, StringComparison.Ordinal));
            if (command == null)
            {
                throw new KeyNotFoundException(xp + " is not in the type data element " + element.Type + " " + element.Number + ".");
            }

            var fields = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length <= index)
            {
                throw new FormatException(command + " has no field " + index + ".");
            }

            return fields[index].Trim('"');
        }
    }
}
