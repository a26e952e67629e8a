/*
 * Keeps a local mirror of the tolerance profiles stored on a balance and writes changes back
 * through SICS commands sent over the injected client. LoadToleranceProfiles first reads the
 * service profile. If the longer command is rejected, it falls back to a shorter variant without
 * readability. It then reads the profile list line by line, updating matching entries in place,
 * adding new ones, and finally dropping any the balance no longer reports. The readability flag
 * set during that fallback decides how many fields ProcessResponse expects, and _updatedIds
 * collects the ids seen in the current list read. Save and delete calls only talk to the balance;
 * the local collection changes on the next load.
 */
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.ToleranceProfile;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Sics.Balance
{
    public class ToleranceProfileManager : IToleranceProfileManager, ISharedExtension
    {
        private Logger Logger = new Logger();
        private readonly ISicsClient _sicsClient;
        private readonly ObservableCollection<IToleranceProfile> _toleranceProfiles = new ObservableCollection<IToleranceProfile>();
        /// <summary>
        /// Set when the service profile had to be read with the shorter command; ProcessResponse
        /// then expects five fields instead of six and leaves Readability unset.
        /// </summary>
        private bool _isReadabilityBlocked;
        /// <summary>
        /// Ids reported during the current list read; cleared at the start of each load and used
        /// afterwards to find profiles the balance no longer holds.
        /// </summary>
        private readonly IList<ulong> _updatedIds = new List<ulong>();

        public ToleranceProfileManager(ISicsClient sicsClient)
        {
            if (sicsClient == null)
                throw new ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
            // Callers get a read-only view over the private collection, so they see adds and
            // removals made by a load but cannot change the list themselves.
            ToleranceProfiles = new ReadOnlyObservableCollection<IToleranceProfile>(_toleranceProfiles);
        }

        /// <summary>
        /// Sends every field of the profile in one command; any exception from the command reaches
        /// the caller, while the overload below maps CommandFailedException to false.
        /// </summary>
        public async Task SaveToleranceProfileAsync(IToleranceProfile toleranceProfile, CancellationToken cancellationToken)
        {
            if (toleranceProfile == null)
                throw new ArgumentNullException(nameof(toleranceProfile));

            await new StatusCommand(_sicsClient, "XM1071")
                .AddArgument(toleranceProfile.Id)
                .AddArgument(toleranceProfile.Name)
                .AddArgument(toleranceProfile.CalibrationId)
                .AddArgument(toleranceProfile.IsDefault ? 1 : 0)
                .AddArgument((ulong)Converter.BitsetFromUnits(toleranceProfile.AllowedUnits))
                .AddArgument(Converter.IdFromWeighingMode(toleranceProfile.WeighingSetting.WeighingMode))
                .AddArgument(Converter.IdFromEnvironmentalCondition(toleranceProfile.WeighingSetting.EnvironmentMode))
                .AddArgument(Converter.IdFromWeighingValueRelease(toleranceProfile.WeighingSetting.ValueRelease))
                .AddArgument(Converter.IdFromAutoZeroState(toleranceProfile.WeighingSetting.AutoZero))
                .AddArgument(Converter.IdFromReadability(toleranceProfile.WeighingSetting.Readability))
                .ExecuteAsync(cancellationToken)
                .ConfigureAwait(false);
        }


        public async Task<bool> SaveToleranceProfileAsync(IToleranceProfileExtended toleranceProfileExtended, PRIRONOR.Lars3.Balance.Calibration.ICalibration calibration, WeighingSetting weighingSetting, IEnumerable<Unit> selectedUnits, bool isDefault, CancellationToken cancellationToken)
        {
            if (toleranceProfileExtended == null)
                throw new ArgumentNullException(nameof(toleranceProfileExtended));

            // Builds a fresh profile under the existing id, taking the name from
            // NewToleranceProfileName rather than Name.
            ToleranceProfile toleranceProfile = new ToleranceProfileExtended(toleranceProfileExtended.Id);

            toleranceProfile.AllowedUnits = selectedUnits;
            toleranceProfile.Name = toleranceProfileExtended.NewToleranceProfileName;
            toleranceProfile.IsDefault = isDefault;

            // With a calibration, its id and weighing setting are used and the weighingSetting
            // argument is ignored; without one, calibration id 0 is sent together with the given
            // setting.
            if (calibration != null)
            {
                toleranceProfile.CalibrationId = calibration.Id;
                toleranceProfile.WeighingSetting = calibration.WeighingSetting;
            }
            else
            {
                toleranceProfile.CalibrationId = 0;
                toleranceProfile.WeighingSetting = weighingSetting;
            }

            try
            {
                await new StatusCommand(_sicsClient, "XM1071")
                    .AddArgument(toleranceProfile.Id)
                    .AddArgument(toleranceProfile.Name)
                    .AddArgument(toleranceProfile.CalibrationId)
                    .AddArgument(toleranceProfile.IsDefault ? 1 : 0)
                    .AddArgument((ulong)Converter.BitsetFromUnits(toleranceProfile.AllowedUnits))
                    .AddArgument(Converter.IdFromWeighingMode(toleranceProfile.WeighingSetting.WeighingMode))
                    .AddArgument(Converter.IdFromEnvironmentalCondition(toleranceProfile.WeighingSetting.EnvironmentMode))
                    .AddArgument(Converter.IdFromWeighingValueRelease(toleranceProfile.WeighingSetting.ValueRelease))
                    .AddArgument(Converter.IdFromAutoZeroState(toleranceProfile.WeighingSetting.AutoZero))
                    .AddArgument(Converter.IdFromReadability(toleranceProfile.WeighingSetting.Readability))
                    .ExecuteAsync(cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // A command the balance rejects is reported as false; cancellation, connection and
                // any other errors still propagate.
                if (ex is CommandFailedException)
                    return false;

                throw;
            }

            return true;
        }

        public async Task LoadToleranceProfiles(CancellationToken cancellationToken)
        {
            // Cleared first so the removal step below only keeps profiles reported by this load.
            _updatedIds.Clear();

            try
            {
                // A SyntaxErrorException here is swallowed so the shorter command can be tried;
                // the property is only assigned when the read succeeds, and the fallback runs only
                // if it is still null afterwards.
                ServiceToleranceProfile = await new SingleReadCommand<IServiceToleranceProfile>(_sicsClient, ProcessResponse, cmd: "XM1084").ExecuteAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
            }

            if (ServiceToleranceProfile == null)
            {
                // Set before the second read because ProcessResponse checks it to expect five
                // fields and skip readability.
                _isReadabilityBlocked = true;
                try
                {
                    ServiceToleranceProfile = await new SingleReadCommand<IServiceToleranceProfile>(_sicsClient, ProcessResponse, cmd: "XM1077").ExecuteAsync(cancellationToken);
                }
                catch (SyntaxErrorException ex)
                {
                    // If the shorter command is rejected too, the error is only logged and the
                    // profile list below is still read.
                    Logger.Error(ex);
                }
            }

            // Each response line goes to ProcessToleranceProfileItem, which fills _updatedIds and
            // adds or updates entries in the collection.
            await new ListReadCommand(_sicsClient, ProcessToleranceProfileItem, cmd: "XM1071").ExecuteAsync(cancellationToken);

            // remove profiles that were not reported by the balance
            foreach (var obsoleteProfile in _toleranceProfiles.Where(profile => !_updatedIds.Contains(profile.Id)).ToList())
            {
                // The ToList snapshot lets items be removed while iterating. Example: holding ids
                // 1, 2 and 3 while the balance reports 1 and 3 removes only profile 2.
                _toleranceProfiles.Remove(obsoleteProfile);
            }
        }

        public async Task LoadServiceProfile(CancellationToken cancellationToken)
        {
            _updatedIds.Clear();

            // No fallback here: a SyntaxErrorException reaches the caller, and ProcessResponse
            // still applies whatever readability flag an earlier load set.
            ServiceToleranceProfile = await new SingleReadCommand<IServiceToleranceProfile>(_sicsClient, ProcessResponse, cmd: "XM1084").ExecuteAsync(cancellationToken);
        }

        private IServiceToleranceProfile ProcessResponse(IReadOnlyList<string> data)
        {
            // Element 0 is never read; settings start at index 1. Example: with the flag set, a
            // six-field response fails the count check and throws ResponseParsingException.
            int expectedFieldCount = 6;
            if (_isReadabilityBlocked)
            {
                expectedFieldCount = 5;
            }

            if (data.Count != expectedFieldCount)
                throw new ResponseParsingException();
            
            var weighingSetting = new WeighingSetting();
            // int.Parse throws FormatException on a non-numeric field.
            weighingSetting.WeighingMode = Converter.WeighingModeFromId(int.Parse(data[1]));
            weighingSetting.EnvironmentMode = Converter.EnvironmentalConditionFromId(int.Parse(data[2]));
            weighingSetting.ValueRelease = Converter.WeighingValueReleaseFromId(int.Parse(data[3]));
            weighingSetting.AutoZero = Converter.AutoZeroStateFromId(int.Parse(data[4]));

            if (!_isReadabilityBlocked)
            {
                weighingSetting.Readability = Converter.ReadabilityFromId(int.Parse(data[5]));
            }

            // The flag is passed on so SaveServiceToleranceProfileAsync can later pick the
            // matching command.
            return new ServiceToleranceProfile(weighingSetting, _isReadabilityBlocked);
        }

        private void ProcessToleranceProfileItem(IReadOnlyList<string> data)
        {
            // response ends with an "A" if there's no more items
            if (data.Count != 11)
            {
                // Apart from that lone terminator, any count other than eleven throws
                // ResponseParsingException.
                if (data.Count == 1 && data[0] == "A")
                    return;

                throw new ResponseParsingException();
            }

            var id = ulong.Parse(data[1]);
            // The id is recorded before matching, so the profile survives the removal step in
            // LoadToleranceProfiles whether it is new or updated.
            _updatedIds.Add(id);

            bool update = false;
            // Existing entries are updated in place, keeping their object identity so bound views
            // see property changes instead of a remove and add. The cast holds because this class
            // adds only ToleranceProfile instances to the collection.
            foreach (var toleranceProfileItem in _toleranceProfiles)
            {
                if (toleranceProfileItem.Id == id)
                {
                    UpdateToleranceProfile((ToleranceProfile)toleranceProfileItem, data);
                    update = true;
                    break;
                }
            }

            if (!update)
            {
                var newTolerance = CreateToleranceProfile(data);
                _toleranceProfiles.Add(newTolerance);
            }
        }

        private ToleranceProfile CreateToleranceProfile(IReadOnlyList<string> data)
        {
            var toleranceProfile = new ToleranceProfile(ulong.Parse(data[1]));
            UpdateToleranceProfile(toleranceProfile, data);

            return toleranceProfile;
        }

        private void UpdateToleranceProfile(ToleranceProfile toleranceProfile, IReadOnlyList<string> data)
        {
            toleranceProfile.Name = data[2];
            toleranceProfile.CalibrationId = ulong.Parse(data[3]);
            // Only 1 gives true; 0 or any other number up to 255 gives false, and non-numeric text
            // throws.
            toleranceProfile.IsDefault = byte.Parse(data[4]) == 1;
            toleranceProfile.AllowedUnits = Converter.UnitsFromBitset(uint.Parse(data[5]));
            toleranceProfile.WeighingSetting.WeighingMode = Converter.WeighingModeFromId(int.Parse(data[6]));
            toleranceProfile.WeighingSetting.EnvironmentMode = Converter.EnvironmentalConditionFromId(int.Parse(data[7]));
            toleranceProfile.WeighingSetting.ValueRelease = Converter.WeighingValueReleaseFromId(int.Parse(data[8]));
            toleranceProfile.WeighingSetting.AutoZero = Converter.AutoZeroStateFromId(int.Parse(data[9]));
            toleranceProfile.WeighingSetting.Readability = Converter.ReadabilityFromId(int.Parse(data[10]));
            // Cleared last so values just copied from the balance count as unmodified.
            toleranceProfile.IsModified = false;
        }

        /// <inheritdoc />
        public async Task SaveServiceToleranceProfileAsync(IServiceToleranceProfile serviceToleranceProfile, WeighingSetting weighingSetting, CancellationToken cancellationToken)
        {
            if (serviceToleranceProfile == null)
                throw new ArgumentNullException(nameof(serviceToleranceProfile));

            string command;

            // The choice follows the flag recorded when the profile was read: the blocked variant
            // sends four settings and omits readability, the other sends five.
            if (serviceToleranceProfile.IsReadabilityBlocked == true)
            {
                command = "XM1077";

                await new StatusCommand(_sicsClient, command)
                    .AddArgument(Converter.IdFromWeighingMode(weighingSetting.WeighingMode))
                    .AddArgument(Converter.IdFromEnvironmentalCondition(weighingSetting.EnvironmentMode))
                    .AddArgument(Converter.IdFromWeighingValueRelease(weighingSetting.ValueRelease))
                    .AddArgument(Converter.IdFromAutoZeroState(weighingSetting.AutoZero))
                    .ExecuteAsync(cancellationToken)
                    .ConfigureAwait(false);
            }
            else
            {
                command = "XM1084";

                await new StatusCommand(_sicsClient, command)
                    .AddArgument(Converter.IdFromWeighingMode(weighingSetting.WeighingMode))
                    .AddArgument(Converter.IdFromEnvironmentalCondition(weighingSetting.EnvironmentMode))
                    .AddArgument(Converter.IdFromWeighingValueRelease(weighingSetting.ValueRelease))
                    .AddArgument(Converter.IdFromAutoZeroState(weighingSetting.AutoZero))
                    .AddArgument(Converter.IdFromReadability(weighingSetting.Readability))
                    .ExecuteAsync(cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public IToleranceProfile CreateNewToleranceProfile()
        {
            // Returns a profile with id 0 that is not added to ToleranceProfiles; it reaches the
            // balance only through a save call.
            return new ToleranceProfile(0);
        }

        public IToleranceProfileExtended CreateNewToleranceProfileExtended()
        {
            return new ToleranceProfileExtended(0);
        }

        public void GenerateToleranceProfilesExtended(ReadOnlyObservableCollection<IToleranceProfile> srcToleranceProfiles, ObservableCollection<IToleranceProfileExtended> destToleranceProfiles)
        {
            // A null source leaves the destination untouched; a null destination makes the loop
            // run without storing anything. Otherwise the destination is cleared and refilled in
            // source order, with one extended copy per profile.
            if (srcToleranceProfiles == null)
                return;

            destToleranceProfiles?.Clear();

            // create extended profiles from standard profile
            foreach (var stdProfile in srcToleranceProfiles)
            {
                var toleranceProfileExtended = new ToleranceProfileExtended(stdProfile.Id)
                {
                    AllowedUnits = stdProfile.AllowedUnits,
                    CalibrationId = stdProfile.CalibrationId,
                    IsDefault = stdProfile.IsDefault,
                    Name = stdProfile.Name,
                    WeighingSetting = stdProfile.WeighingSetting,
                };

                destToleranceProfiles?.Add(toleranceProfileExtended);
            }
        }

        public async Task<bool> DeleteToleranceProfileAsync(IToleranceProfile serviceToleranceProfile, CancellationToken cancellationToken)
        {
            if (serviceToleranceProfile == null)
                throw new ArgumentNullException(nameof(serviceToleranceProfile));

            try
            {
                // Only the id is sent. The local collection keeps the profile until the next
                // LoadToleranceProfiles, which drops ids the balance no longer reports.
                await new StatusCommand(_sicsClient, "XM1072")
                    .AddArgument(serviceToleranceProfile.Id)
                    .ExecuteAsync(cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                if (ex is CommandFailedException)
                    return false;

                throw;
            }

            return true;
        }
        
        /// <summary>
        /// Assigned only by successful service profile reads, so a failed read leaves the previous
        /// value in place.
        /// </summary>
        public IServiceToleranceProfile ServiceToleranceProfile { get; private set; }

        public ReadOnlyObservableCollection<IToleranceProfile> ToleranceProfiles { get; }
    }
}
