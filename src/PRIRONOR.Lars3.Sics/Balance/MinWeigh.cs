/*
 * Reads and writes minimum-weight settings on a balance over SICS. MinWeighSettingsManager sends
 * XP commands that each read a single value (total range definition, auto-zero setting, allowed
 * environments, value releases and filters), and XM commands that list, save and delete min weigh
 * entries. LoadMinWeighSettingsCollectionAsync fills a private observable list from the XM1075
 * listing through ProcessResponse, then groups consecutive entries that share a tolerance profile
 * id into MinWeighGroup objects. Both lists are exposed only through read-only wrappers, so
 * consumers see every change but cannot edit them. MinWeighGroup raises property-changed events
 * only when a value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.MinWeigh;
using PRIRONOR.Lars3.Balance.Specification;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Implemented the IMinWeighSettingsManager interface.
    /// </summary>
    public class MinWeighSettingsManager : IMinWeighSettingsManager, ISharedExtension
    {

        /// <summary>
        /// Used only to record a failed XM1075 listing in LoadMinWeighSettingsCollectionAsync.
        /// </summary>
        private PRIRONOR.Lars3.Logging.Logger Logger = new PRIRONOR.Lars3.Logging.Logger();
        private readonly ISicsClient _sicsClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="MinWeighSettingsManager"/> class.
        /// </summary>
        /// <param name="sicsClient">The SICS client.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public MinWeighSettingsManager(ISicsClient sicsClient)
        {
            // Rejecting null here lets every command below use _sicsClient without checking it
            // again.
            if (sicsClient == null)
            {
                throw new ArgumentNullException(nameof(sicsClient));
            }
            _sicsClient = sicsClient;
            // Field initializers run before the constructor body, so the wrapped collections
            // already exist here. Later Clear and Add calls on them show through these wrappers.
            MinWeighSettingsCollection = new ReadOnlyObservableCollection<IMinWeighSettings>(_minWeighSettingsCollection);
            MinWeighGroups = new ReadOnlyObservableCollection<IMinWeighGroup>(_minWeighGroups);
        }

        /// <summary>
        /// Backing lists for the read-only views; in this class only
        /// LoadMinWeighSettingsCollectionAsync and ProcessResponse clear or fill them.
        /// </summary>
        readonly ObservableCollection<IMinWeighSettings> _minWeighSettingsCollection = new ObservableCollection<IMinWeighSettings>();
        readonly ObservableCollection<IMinWeighGroup> _minWeighGroups = new ObservableCollection<IMinWeighGroup>();

        /// <summary>
        /// Gets the min weigh settings.
        /// </summary>
        public ReadOnlyObservableCollection<IMinWeighSettings> MinWeighSettingsCollection { get; }

        /// <summary>
        /// Gets the min weigh groups
        /// </summary>
        public ReadOnlyObservableCollection<IMinWeighGroup> MinWeighGroups { get; }

        /// <summary>
        /// Reads the total range definition settings of the balance, 
        /// this is needed for the min weigh dialog
        /// </summary>
        /// <returns>Details for the total range settings.</returns>
        public async Task<ITotalRangeDefinition> GetTotalRangeDefinitionAsync(CancellationToken cancellationToken)
        {
            CancellationTokenSource linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            return await new SingleReadCommand<TotalRangeDefinition>(_sicsClient, data =>
            {
                // The reply must have exactly six fields. Field 0 is not read; fields 1 to 5 hold
                // readability, upper limit, lower limit, accuracy and class.
                if (data.Count != 6)
                {
                    throw new ResponseParsingException();
                }
                int readability;
                decimal upperMinWeighLimit;
                decimal lowerMinWeighLimit;
                int minWeighAccuracy;
                int minWeighClass;
                // If any of the five fields fails to parse, the lambda returns null rather than
                // throwing, so the caller receives a null definition.
                if (int.TryParse(data[1], out readability) &&
                    decimal.TryParse(data[2], NumberStyles.Any, CultureInfo.InvariantCulture, out upperMinWeighLimit) &&
                    decimal.TryParse(data[3], NumberStyles.Any, CultureInfo.InvariantCulture, out lowerMinWeighLimit) &&
                    int.TryParse(data[4], NumberStyles.Any, CultureInfo.InvariantCulture, out minWeighAccuracy) &&
                    int.TryParse(data[5], NumberStyles.Any, CultureInfo.InvariantCulture, out minWeighClass))
                {
                    // Both limits become Weight values built with the readability parsed from
                    // field 1.
                    return new TotalRangeDefinition(readability,
                        new PRIRONOR.Lars3.Balance.Weighing.Weight(upperMinWeighLimit, readability),
                        new PRIRONOR.Lars3.Balance.Weighing.Weight(lowerMinWeighLimit, readability),
                        minWeighAccuracy, minWeighClass);
                }
                return null;
            }, "XP0339").ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Returns is autozero is changeable at least once
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns></returns>
        public async Task<bool> GetIsAutoZeroChangeable(CancellationToken cancellationToken)
        {
            CancellationTokenSource linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            int autoZeroFunctionSettings;
            var autoZeroFunctionSettingsValue = await new SingleReadCommand<int>(_sicsClient, data =>
            {
                if (data.Count != 4)
                {
                    throw new ResponseParsingException();
                }
                // A field that fails to parse leaves 0. Setting values below 2 map to 0 and all
                // others to 1, so 1 gives false and 3 gives true.
                int.TryParse(data[3], out autoZeroFunctionSettings);
                return autoZeroFunctionSettings < 2 ? 0 : 1;
            }, "XP0330").ExecuteAsync(cancellationToken);
            autoZeroFunctionSettings = autoZeroFunctionSettingsValue;
            return autoZeroFunctionSettings != 0;
        }

        /// <summary>
        /// Reads the allowed environments  based on the value 0 - 4 (none, clean,normal,bad,very bad), for more details see PDM
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        public async Task<int> GetAllowedEnvironmentsAsync(CancellationToken cancellationToken)
        {
            int environments = 0;
            CancellationTokenSource linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            var environmentsValue = await new SingleReadCommand<int>(_sicsClient, data =>
            {
                // Only field 1 of a three-field reply is read.
                if (data.Count != 3)
                {
                    throw new ResponseParsingException();
                }

                // A non-numeric field yields 0 instead of an error, so the caller cannot tell it
                // apart from a real 0.
                return int.TryParse(data[1], out environments) ? environments : 0;
            }, "XP0371").ExecuteAsync(cancellationToken);

            environments = environmentsValue;
            return environments;
        }

        /// <summary>
        /// Get the allowed value releases
        /// </summary>
        public async Task<int> GetAllowedValueReleasesAsync(CancellationToken cancellationToken)
        {
            int valueReleases = 0;
            CancellationTokenSource linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            var valueReleasesValue = await new SingleReadCommand<int>(_sicsClient, data =>
            {
                if (data.Count != 3)
                {
                    throw new ResponseParsingException();
                }

                // As with the environments, a non-numeric field 1 yields 0.
                return int.TryParse(data[1], out valueReleases) ? valueReleases : 0;
            }, "XP0372").ExecuteAsync(cancellationToken);

            valueReleases = valueReleasesValue;
            return valueReleases;
        }

        /// <summary>
        /// Gets the allowed filters based on the value 0 - 4 (none, 20µm, 2µm, 0.2µm, 0.02µm), for more details see PDM
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns></returns>
        public async Task<int> GetAllowedFiltersAsync(CancellationToken cancellationToken)
        {
            int filters = 0;
            CancellationTokenSource linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            var filtersValue = await new SingleReadCommand<int>(_sicsClient, data =>
            {
                if (data.Count != 3)
                {
                    throw new ResponseParsingException();
                }

                // As with the environments, a non-numeric field 1 yields 0.
                return int.TryParse(data[1], out filters) ? filters : 0;
            }, "XP0348").ExecuteAsync(cancellationToken);

            filters = filtersValue;
            return filters;
        }

        /// <summary>
        /// Deletes all the min weigh data for a toleranceProfileId and mw counts (important for dynamic min weigh).
        /// </summary>
        /// <param name="toleranceProfileId">The tolerance profile identifier.</param>
        /// <param name="mWCount">The count of individual Mw count to delete (this is needed when using the dynamic min weigh data) </param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>result of deletion.</returns>
        public async Task<bool> DeleteAllMinWeighDataAsync(ulong toleranceProfileId, int mWCount, CancellationToken cancellationToken)
        {
            // Deletes from the highest index down, sending the 1-based index i + 1. For example,
            // mWCount 3 sends XM1076 with 3, then 2, then 1. With mWCount 0 or less, no command is
            // sent.
            for (int i = mWCount - 1; i >= 0; i--)
            {
                try
                {
                    await new StatusCommand(_sicsClient, "XM1076").AddArgument(toleranceProfileId).AddArgument(i + 1).ExecuteAsync(cancellationToken);
                }
                catch (Exception ex)
                {
                    // A refused delete for one index is skipped so the remaining indexes are still
                    // tried. Any other exception stops the loop and propagates.
                    if (ex is CommandFailedException)
                    {
                        // ignore individual min weigh delete fails
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            // True is returned whenever the loop ends, even if the balance refused every single
            // delete.
            return true;
        }

        /// <summary>
        /// Loads all min weigh data based on tolerance profiles
        /// </summary>
        /// <param name="cancellationToken">The token to cancel the current operation.</param>
        public async Task LoadMinWeighSettingsCollectionAsync(CancellationToken cancellationToken)
        {
            // This group exists before any data arrives and is added after the loop. If the
            // balance returns no entries, the result is a single empty group.
            MinWeighGroup minWeighGroup = new MinWeighGroup();
            _minWeighSettingsCollection.Clear();
            _minWeighGroups.Clear();
            string actMinWeighName = "";
            double actWeighingTolerance = 0;
            double actSafetyFactor = 0;
            UInt64 actToleranceProfileId = 0;

            try
            {
                await new ListReadCommand(_sicsClient, ProcessResponse, "XM1075").ExecuteAsync(cancellationToken);
            }
            catch (Exception e)
            {
                // A failing listing is logged, not rethrown, so the method goes on to group
                // whatever entries the collection holds.
                Logger.Error(e);
            }
            // Seeding the current profile id from the first entry puts that entry into the initial
            // group. Without this, the first item would start a new group and leave an empty one
            // at the front.
            if (_minWeighSettingsCollection.Count > 0)
            {
                actMinWeighName = _minWeighSettingsCollection[0].MinWeighCertificateId;
                actWeighingTolerance = _minWeighSettingsCollection[0].MinWeighAccuracy;
                actSafetyFactor = _minWeighSettingsCollection[0].MinWeighSafetyFactor;
                actToleranceProfileId = _minWeighSettingsCollection[0].ToleranceProfileId;
            }
            foreach (var item in _minWeighSettingsCollection)
            {
                // Grouping relies on entries of the same profile arriving one after another. A
                // profile id that reappears later starts another group: ids 5, 5, 7 give two
                // groups, while 5, 7, 5 give three.
                if (actToleranceProfileId != item.ToleranceProfileId)
                {
                    // The finished group is stored before a new one starts for the changed profile
                    // id.
                    _minWeighGroups.Add(minWeighGroup);
                    minWeighGroup = new MinWeighGroup();
                    actMinWeighName = item.MinWeighCertificateId;
                    actWeighingTolerance = item.MinWeighAccuracy;
                    actSafetyFactor = item.MinWeighSafetyFactor;

                    minWeighGroup.MinWeighCertificateIdName = actMinWeighName;
                    minWeighGroup.WeighingTolerance = actWeighingTolerance;
                    minWeighGroup.SafetyFactor = actSafetyFactor;
                    minWeighGroup.MinWeighSettingsList.Add(item);
                    actToleranceProfileId = item.ToleranceProfileId;
                }
                else
                {
                    minWeighGroup.WeighingTolerance = actWeighingTolerance;
                    minWeighGroup.SafetyFactor = actSafetyFactor;
                    minWeighGroup.MinWeighCertificateIdName = actMinWeighName;
                    minWeighGroup.MinWeighSettingsList.Add(item);
                }
                // These values become the group header when the next item has the same profile. A
                // group's certificate id, tolerance and safety factor therefore come from the item
                // before its last one, or from the only item of a one-item group.
                actMinWeighName = item.MinWeighCertificateId;
                actWeighingTolerance = item.MinWeighAccuracy;
                actSafetyFactor = item.MinWeighSafetyFactor;
            }
            // The last group is added here, because inside the loop a group is only added once a
            // different profile id appears.
            _minWeighGroups.Add(minWeighGroup);
        }

        /// <summary>
        /// This is the per-reply callback of the XM1075 listing. Each 12-field reply adds one entry
        /// to the settings collection.
        /// </summary>
        void ProcessResponse(IReadOnlyList<string> data)
        {
            // Creates a minweigh collection based on the received data from the balance
            int requiredNumberOfElements = 12; // A scale with dosing feature returns only 1 for all minWeigh requests.
            // Any other field count, including a single field other than A, is treated as a parse
            // error.
            if (data.Count != requiredNumberOfElements)
            {
                if (data.Count == 1 && data[0] == "A")
                {
                    // this is not an error, for managers with power dosing, sample changer or only liquid systems
                    return;
                }
                throw new ResponseParsingException();
            }

            MinWeighSettings msi = new MinWeighSettings();
            // Unlike the XP read methods, these Parse calls throw on a malformed field instead of
            // substituting a default. Field 0 is not read.
            msi.ToleranceProfileId = UInt64.Parse(data[1]);
            msi.IndexOfMinWeighSetting = Int32.Parse(data[2]);
            msi.MinWeighType = Converter.MinWeighTypeFromId(int.Parse(data[3]));
            msi.MinWeighCertificateId = data[4];
            msi.MinWeighAccuracy = double.Parse(data[5], CultureInfo.InvariantCulture);
            msi.MinWeighSafetyFactor = double.Parse(data[6], CultureInfo.InvariantCulture);
            msi.MinWeighExpansionFactor = double.Parse(data[7], CultureInfo.InvariantCulture);
            msi.MinWeighTareValue = double.Parse(data[8], CultureInfo.InvariantCulture);
            msi.MinWeighTareUnit = Converter.UnitFromId(int.Parse(data[9]));
            msi.MinWeighValue = double.Parse(data[10], CultureInfo.InvariantCulture);
            msi.MinWeighUnit = Converter.UnitFromId(int.Parse(data[11]));
            // The allowed range for editing runs from 1e-9 up to the min weigh value just read
            // from the balance.
            msi.MinWeighMinimumWeight = "";
            msi.MinAllowedMinWeight = 0.000000001;
            msi.MaxAllowedMinWeight = msi.MinWeighValue;
            _minWeighSettingsCollection.Add(msi);
        }


        /// <summary>
        /// Creates a minweigh entry
        /// </summary>
        /// <param name="minweighSettings">The settings to save.</param>
        /// <param name="cancellationToken">The cancellation token</param>
        public async Task<bool> SaveMinweighEntryAsync(IMinWeighSettings minweighSettings, CancellationToken cancellationToken)
        {
            try
            {
                // The arguments follow the same field order that ProcessResponse reads, fields 1
                // to 11. Types and units are turned into ids through Converter, and doubles are
                // written in invariant culture.
                await new StatusCommand(_sicsClient, "XM1075").AddArgument(minweighSettings.ToleranceProfileId).AddArgument(minweighSettings.IndexOfMinWeighSetting).
                AddArgument(Converter.IdFromMinWeighType(minweighSettings.MinWeighType)).AddArgument(minweighSettings.MinWeighCertificateId).
                AddArgument(minweighSettings.MinWeighAccuracy.ToString(CultureInfo.InvariantCulture)).AddArgument(minweighSettings.MinWeighSafetyFactor.ToString(CultureInfo.InvariantCulture)).
                AddArgument(minweighSettings.MinWeighExpansionFactor.ToString(CultureInfo.InvariantCulture)).AddArgument(minweighSettings.MinWeighTareValue.ToString(CultureInfo.InvariantCulture)).
                AddArgument(Converter.IdFromUnit(minweighSettings.MinWeighTareUnit)).AddArgument(minweighSettings.MinWeighValue.ToString(CultureInfo.InvariantCulture)).
                AddArgument(Converter.IdFromUnit(minweighSettings.MinWeighUnit)).ExecuteAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                // A refusal from the balance returns false, while any other exception propagates
                // to the caller.
                if (ex is CommandFailedException)
                {
                    return false;
                }
                else
                {
                    throw;
                }
            }
            return true;
        }

    }


    /// <summary>
    /// Class for MinWeigh settings
    /// </summary>
    public class MinWeighGroup : ObservableObject, IMinWeighGroup
    {
        string _minWeighCertificateIdName = "";
        double _weighingTolerance;
        double _safetyFactor;
        ObservableCollection<IMinWeighSettings> _minWeighSettings = new ObservableCollection<IMinWeighSettings>();

        /// <summary>
        /// Gets the weighing tolerance.
        /// </summary>
        public double WeighingTolerance
        {
            get { return _weighingTolerance; }
            set
            {
                // Any difference, however small, stores the value and raises the event; assigning
                // an equal value again raises none.
                if (Math.Abs(value - _weighingTolerance) > 0)
                {
                    _weighingTolerance = value;
                    RaisePropertyChanged(nameof(WeighingTolerance));
                }
            }
        }

        /// <summary>
        /// Gets the safety factor.
        /// </summary>
        public double SafetyFactor
        {
            get { return _safetyFactor; }
            set
            {
                // Same rule as WeighingTolerance: only a differing value is stored and announced.
                if (Math.Abs(value - _safetyFactor) > 0)
                {
                    _safetyFactor = value;
                    RaisePropertyChanged(nameof(SafetyFactor));
                }
            }
        }

        /// <summary>
        /// Get the ID name based on the weighting tolerance 
        /// e.g. the ID EXP_WA means a min weigh based on the weighting tolerance Exp_Wa
        /// </summary>
        public string MinWeighCertificateIdName
        {
            get { return _minWeighCertificateIdName; }
            set
            {
                // Strings compare by value, so setting the same text again raises no event.
                if (value != _minWeighCertificateIdName)
                {
                    _minWeighCertificateIdName = value;
                    RaisePropertyChanged(nameof(MinWeighCertificateIdName));
                }
            }
        }

        /// <summary>
        /// Gets the min weigh setting list.
        /// </summary>
        public ObservableCollection<IMinWeighSettings> MinWeighSettingsList
        {
            get
            {
                return _minWeighSettings;
            }

            set
            {
                // The comparison is by reference: only replacing the list raises this event. Add
                // calls on the existing list are announced through the collection's own change
                // notifications.
                if (value != _minWeighSettings)
                {
                    _minWeighSettings = value;
                    RaisePropertyChanged(nameof(MinWeighSettingsList));
                }
            }
        }
    }
}
