/*
 * Sends a type data set to the device over the Sics client and reports progress. Load resolves the
 * five elements named by the set's Tdnr parts from the store and counts all their commands as the
 * progress total. It sends those commands element by element as text commands. It then writes the
 * model designation and Tdnr with status commands chosen by the set's key, and runs the end steps.
 * ProgressPercent follows ElementsProcessed, which rises after each successful command and returns
 * to zero when Load completes.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.Mvvm;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    public class TypeDataBaseLoader : ObservableObject, ITypeDataBaseLoader
    {

        protected static readonly ILogger Logger = new Logger();
        private readonly ISicsClient _sicsClient;
        private readonly ITypeDataStore _typeDataStore;
        private int _elementsTotal;
        private int _elementsProcessed;

        public int ProgressPercent
        {
            get
            {
                // Avoids division by zero before Load has counted any commands. Integer division
                // truncates: 3 of 8 commands gives 37.
                if (_elementsTotal <= 0)
                {
                    return 0;
                }
                return _elementsProcessed * 100 / _elementsTotal;
            }
        }

        protected ISicsClient SicsClient
        {
            get { return _sicsClient; }
        }

        protected int ElementsProcessed
        {
            get { return _elementsProcessed; }
            set
            {
                // Notifies only on a real change. The direct field reset at the start of Load
                // bypasses this and raises nothing.
                if (value != _elementsProcessed)
                {
                    _elementsProcessed = value;
                    RaisePropertyChanged(nameof(ProgressPercent));
                }
            }
        }

        public TypeDataBaseLoader(ISicsClient sicsClient, ITypeDataStore typeDataStore)
        {
            if (sicsClient == null)
            {
                throw new ArgumentNullException(nameof(sicsClient));
            }
            if (typeDataStore == null)
            {
                throw new ArgumentNullException(nameof(typeDataStore));
            }

            _sicsClient = sicsClient;
            _typeDataStore = typeDataStore;
        }

        public virtual async Task Load(TypeDataSet typeDataSet, CancellationToken cancellationToken)
        {
            if (typeDataSet == null)
            {
                throw new ArgumentNullException(nameof(typeDataSet));
            }

            // Reset progress bar
            _elementsTotal = _elementsProcessed = 0;

            // Tdnr parts are used by position: part 0 selects the HW element, 1 ZL, 2 QL, 3 ST and
            // 4 KD.
            TypeDataElement hwElement = _typeDataStore.GetTypeDataElement(TypeDataElementType.HW, typeDataSet.Tdnr.Parts[0]);
            TypeDataElement zlElement = _typeDataStore.GetTypeDataElement(TypeDataElementType.ZL, typeDataSet.Tdnr.Parts[1]);
            TypeDataElement qlElement = _typeDataStore.GetTypeDataElement(TypeDataElementType.QL, typeDataSet.Tdnr.Parts[2]);
            TypeDataElement stElement = _typeDataStore.GetTypeDataElement(TypeDataElementType.ST, typeDataSet.Tdnr.Parts[3]);
            TypeDataElement kdElement = _typeDataStore.GetTypeDataElement(TypeDataElementType.KD, typeDataSet.Tdnr.Parts[4]);

            // The total is summed before any command is sent, so the percentage has its full
            // denominator from the first step.
            _elementsTotal += hwElement.Commands.Count();
            _elementsTotal += zlElement.Commands.Count();
            _elementsTotal += qlElement.Commands.Count();
            _elementsTotal += stElement.Commands.Count();
            _elementsTotal += kdElement.Commands.Count();

            // Elements are sent one after another in this order, each awaited before the next
            // starts.
            await LoadTypeDataElement(hwElement);
            await LoadTypeDataElement(zlElement);
            await LoadTypeDataElement(qlElement);
            await LoadTypeDataElement(stElement);
            await LoadTypeDataElement(kdElement);

            // KD and KD1 keys write the designation and Tdnr with one command pair, and TT with
            // another. Any other key throws after the element commands were already sent.
            switch (typeDataSet.Key)
            {
                case TypeDataSetKey.KD1:
                case TypeDataSetKey.KD:
                    await new StatusCommand(_sicsClient, "XP0301").AddArgument(typeDataSet.BalanceModel.Designation).ExecuteAsync(cancellationToken);
                    await new StatusCommand(_sicsClient, "XP0303").AddArgument(typeDataSet.Tdnr.ToString()).ExecuteAsync(cancellationToken);
                    break;
                case TypeDataSetKey.TT:
                    await new StatusCommand(_sicsClient, "XA1001").AddArgument(typeDataSet.BalanceModel.Designation).ExecuteAsync(cancellationToken);
                    await new StatusCommand(_sicsClient, "XA1003").AddArgument(typeDataSet.Tdnr.ToString()).ExecuteAsync(cancellationToken);
                    break;
                default:
                    throw new NotImplementedException();
            }

            // Runs only after the status commands succeed. ElementsProcessed is then reset, which
            // raises a change back to zero.
            await LoadEndSteps(cancellationToken);

            // Reset progress
            ElementsProcessed = 0;
        }

        /// <summary>
        /// Waits up to 20000 ms for the device with the caller's token. A ConnectorException is
        /// swallowed so that Load still completes.
        /// </summary>
        protected virtual async Task LoadEndSteps(CancellationToken cancellationToken)
        {
            try
            {
                await new StatusCommand(_sicsClient, "XA0002", "I4") { TimeoutMs = 20000 }.ExecuteAsync(cancellationToken);
            }
            catch (ConnectorException)
            {
                // No reaction!
            }
        }

        /// <summary>
        /// Commands run with CancellationToken.None, so cancelling Load does not stop them. A
        /// syntax or parsing error is logged, the command is not counted, and the loop goes on, so
        /// progress can end below 100 percent. Any other exception ends Load.
        /// </summary>
        protected virtual async Task LoadTypeDataElement(TypeDataElement typeDataElement)
        {
            foreach (var command in typeDataElement.Commands)
            {
                try
                {
                    await new TextCommand(_sicsClient, command).ExecuteAsync(CancellationToken.None);
                    ElementsProcessed++;
                }
                catch (SyntaxErrorException exception)
                {
                    Logger.Error(command + " SyntaxErrorException ", exception);
                }
                catch (ResponseParsingException exception)
                {
                    Logger.Error(command + " ResponseParsingException ", exception);
                }
            }
        }
    }
}
