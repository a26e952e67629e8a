using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Calibration;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The calibrations kept in the laboratory balance, as the tolerance profiles (XM1071/XM1072)
    /// and the min weigh settings (XM1075/XM1076) are kept: XM1073 lists them ("XM1073 B id
    /// certificate description date due-date weighing-mode environment value-release auto-zero
    /// readability", dates as yyyy-MM-dd) and writes one (id 0: the balance gives it the next
    /// id), XM1074 with the id deletes one.
    /// </summary>
    public class CalibrationManager : ICalibrationManager, ISharedExtension
    {
        private const string DateFormat = "yyyy-MM-dd";
        private readonly ISicsClient _sicsClient;
        private readonly ObservableCollection<ICalibration> _calibrations = new ObservableCollection<ICalibration>();

        public CalibrationManager(ISicsClient sicsClient)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
            Calibrations = new ReadOnlyObservableCollection<ICalibration>(_calibrations);
        }

        public ReadOnlyObservableCollection<ICalibration> Calibrations { get; }

        public async Task LoadCalibrations(CancellationToken cancellationToken)
        {
            var calibrations = new List<ICalibration>();
            await new ListReadCommand(_sicsClient, data =>
                {
                    // The closing "A" line has no calibration.
                    if (data.Count == 1)
                    {
                        return;
                    }

                    calibrations.Add(Parse(data));
                }, "XM1073")
                .ExecuteAsync(cancellationToken);

            _calibrations.Clear();
            foreach (var calibration in calibrations)
            {
                _calibrations.Add(calibration);
            }
        }

        public ICalibration CreateNewCalibration()
        {
            return new BalanceCalibration(0)
            {
                CalibrationDate = DateTime.Today,
                NextCalibrationDueDate = DateTime.Today.AddYears(1)
            };
        }

        public Task SaveCalibrationAsync(ICalibration calibration, CancellationToken cancellationToken)
        {
            if (calibration == null) throw new ArgumentNullException(nameof(calibration));

            var setting = calibration.WeighingSetting ?? new WeighingSetting();
            return new StatusCommand(_sicsClient, "XM1073")
                .AddArgument(calibration.Id)
                .AddArgument(calibration.CertificateId ?? string.Empty)
                .AddArgument(calibration.Description ?? string.Empty)
                .AddArgument(calibration.CalibrationDate.ToString(DateFormat, CultureInfo.InvariantCulture))
                .AddArgument(calibration.NextCalibrationDueDate.ToString(DateFormat, CultureInfo.InvariantCulture))
                .AddArgument(Converter.IdFromWeighingMode(setting.WeighingMode))
                .AddArgument(Converter.IdFromEnvironmentalCondition(setting.EnvironmentMode))
                .AddArgument(Converter.IdFromWeighingValueRelease(setting.ValueRelease))
                .AddArgument(Converter.IdFromAutoZeroState(setting.AutoZero))
                .AddArgument(Converter.IdFromReadability(setting.Readability))
                .ExecuteAsync(cancellationToken);
        }

        public Task DeleteCalibrationAsync(ICalibration calibration, CancellationToken cancellationToken)
        {
            if (calibration == null) throw new ArgumentNullException(nameof(calibration));

            return new StatusCommand(_sicsClient, "XM1074").AddArgument(calibration.Id).ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// A calibration past its due date is Expired.
        /// </summary>
        private static ICalibration Parse(IReadOnlyList<string> data)
        {
            if (data.Count != 11)
            {
                throw new ResponseParsingException();
            }

            var calibration = new BalanceCalibration(ulong.Parse(data[1], CultureInfo.InvariantCulture))
            {
                CertificateId = data[2],
                Description = data[3],
                CalibrationDate = DateTime.ParseExact(data[4], DateFormat, CultureInfo.InvariantCulture),
                NextCalibrationDueDate = DateTime.ParseExact(data[5], DateFormat, CultureInfo.InvariantCulture),
                WeighingSetting = new WeighingSetting
                {
                    WeighingMode = Converter.WeighingModeFromId(int.Parse(data[6], CultureInfo.InvariantCulture)),
                    EnvironmentMode = Converter.EnvironmentalConditionFromId(int.Parse(data[7], CultureInfo.InvariantCulture)),
                    ValueRelease = Converter.WeighingValueReleaseFromId(int.Parse(data[8], CultureInfo.InvariantCulture)),
                    AutoZero = Converter.AutoZeroStateFromId(int.Parse(data[9], CultureInfo.InvariantCulture)),
                    Readability = Converter.ReadabilityFromId(int.Parse(data[10], CultureInfo.InvariantCulture))
                }
            };
            calibration.Validity = calibration.NextCalibrationDueDate < DateTime.Today ? CalibrationValidity.Expired : CalibrationValidity.Valid;
            return calibration;
        }
    }
}
