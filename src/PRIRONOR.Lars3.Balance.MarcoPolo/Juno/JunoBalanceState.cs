/*
 * Extends the MarcoPolo balance state with Juno-only statistics and writes them into the counters
 * section of a formatted result. UpdateState runs the base update, then three reads, each with its
 * own catch: the counter list, the LFT key-press count and the weighing profiles. AppendCounters
 * later emits only non-null values, so the null checks there decide which rows a report shows.
 */
namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno
{
    using PRIRONOR.Lars3.Balance;
    using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
    using PRIRONOR.Lars3.Record;
    using Style.Converter;
    using Sics;
    using Sics.Balance;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class JunoBalanceState : MarcoPoloBalanceState
    {
        /// <summary>
        /// These statistics properties are set only by UpdateState and stay null until a read fills
        /// them.
        /// </summary>
        public string TotalLoadSinceLastService { get; private set; }

        public string UnitsUsed { get; private set; }

        public string TotalNumberOfLftKeyPresses { get; private set; }

        public string TotalNumberOfActiveWeighingProfiles { get; private set; }

        public string TotalNumberOfUsersLoggedIn { get; private set; }

        /// <summary>
        /// Null until the first counter read succeeds; after that, every successful read replaces
        /// it with a new list.
        /// </summary>
        public List<InterfaceUsageCounter> InterfaceUsageCounters { get; private set; }

        /// <summary>
        /// Casts the base class's statistics object, so the object passed to the constructor must
        /// be the Juno BalanceStatistics, or every use throws InvalidCastException.
        /// </summary>
        private BalanceStatistics _junoStatistics 
        { 
            get 
            {
                return (BalanceStatistics)BalanceStatistics;
            } 
        }
       
        public JunoBalanceState(
            ICore core,
            IBalance balance,
            IRecordService recordService,
            IBalanceMaintenanceInfo balanceMaintenanceInfo,
            IBalanceModelDecomposer modelDecomposer,
            ITypeDataStore typeDataStore,
            ICompactBalance compactBalance,
            IBalanceStatistics balanceStatistics)
            : base(core, balance, recordService, balanceMaintenanceInfo, modelDecomposer, typeDataStore, compactBalance, balanceStatistics)
        {
        }

        public override async Task UpdateState(CancellationToken cancellationToken)
        {
            // The base update runs first, and an exception from it ends the method before any Juno
            // read.
            await base.UpdateState(cancellationToken);
            try
            {
                // The list is replaced only after GetCountersAsync returns, so a
                // SyntaxErrorException keeps the previous list and values. Other exceptions, such
                // as ResponseParsingException or a FormatException from a Parse call, leave
                // UpdateState and skip the two reads below. A parse failure inside the loop leaves
                // a partly filled list.
                var statistics = await _junoStatistics.GetCountersAsync(cancellationToken);
                InterfaceUsageCounters = new List<InterfaceUsageCounter>();
                foreach (var counter in statistics)
                {
                    // Names without a case are ignored, and a name missing from the reply keeps
                    // its previous value.
                    switch (counter.Name)
                    {
                        case StatisticsName.TotalLoadWeighedSinceLastService:
                            TotalLoadSinceLastService = counter.DataParameter;
                            break;
                        case StatisticsName.UnitsUsed:
                            var units = new List<Weighing.Unit>();
                            // DataParameter must parse as an unsigned integer bitset, which
                            // Converter.UnitsFromBitset turns into units.
                            units.AddRange(Converter.UnitsFromBitset(uint.Parse(counter.DataParameter)).ToList());
                            // Text.None is kept when no unit comes back. Otherwise the units' Name
                            // display attributes are joined with ", ", so two units give "X, Y".
                            UnitsUsed = PRIRONOR.Lars3.Balance.Properties.Text.None;
                            if (units.Count > 0)
                            {
                                UnitsUsed = string.Join(", ", units.Select(unit => { return new EnumToDisplayAttributeConverter().Convert(unit, typeof(Weighing.Unit), "Name", CultureInfo.InvariantCulture); }).ToArray());
                            }
                            break;
                        case StatisticsName.ConfigurationAndUsageOfInterfaces:
                            // Splits on single spaces. Index "2" with "3 120" gives the
                            // MarcoPoloText.IdNumber text plus " 2" as the label, LogicalDevice 3
                            // and "120" days. A double space yields an empty part and three
                            // pieces, so the entry is skipped.
                            string[] interfaceUsageData = counter.DataParameter.Split(' ');
                            if (interfaceUsageData.Length == 2)
                            {
                                InterfaceUsageCounters.Add(new InterfaceUsageCounter()
                                {
                                    PhysicalInterfaceID = Properties.MarcoPoloText.IdNumber + " " + counter.Index,
                                    LogicalDeviceID = (LogicalDevice)int.Parse(interfaceUsageData[0]),
                                    DaysInUse = interfaceUsageData[1]
                                });
                            }
                            break;
                        case StatisticsName.TotalNumberOfActiveUsers:
                            TotalNumberOfUsersLoggedIn = counter.DataParameter;
                            break;
                    }
                }
            }
            catch (SyntaxErrorException)
            {
                //Do not abort
            }
            try
            {
                // Null after a SyntaxErrorException means neither key-press command was accepted,
                // and AppendCounters then omits the row.
                TotalNumberOfLftKeyPresses = await _junoStatistics.GetTotalNumberOfLftKeyPressesAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                TotalNumberOfLftKeyPresses = null;
            }
            try
            {
                // Item2 is treated as one flag per profile and the count of true flags is stored,
                // so true, false, true gives "2".
                var weighingProfiles = await this.Balance.GetWeighingProfiles(cancellationToken, false);
                this.TotalNumberOfActiveWeighingProfiles = weighingProfiles.Item2.Where(profile => profile).Count().ToString();
            }
            catch (Exception)
            {
                //Not crucial if the number of active profiles could not be received
                TotalNumberOfActiveWeighingProfiles = null;
            }           
        }

        /// <summary>
        /// Writes the counters section: one title, then rows in this fixed order, each only when
        /// its value is non-null.
        /// </summary>
        protected override void AppendCounters(FormattedResult formattedResult)
        {
            formattedResult.AppendTitle(new Title { Key = "Balance:Counters" });
            if (this.TotalNumberOfKeyPresses != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = "Balance:TotalKeyPresses", Value = this.TotalNumberOfKeyPresses });
            }
            if (this.TotalNumberOfBuiltInWeightMovements != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = "Balance:TotalWeightMovements", Value = this.TotalNumberOfBuiltInWeightMovements });
            }
            if (this.OperatingHoursSinceLastService != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = "Balance:OperatingHoursSinceService", Value = this.OperatingHoursSinceLastService });
            }
            if (this.TotalLoadWeighed != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = "Balance:TotalLoadWeighed", Value = this.TotalLoadWeighed });
            }
            if (this.TotalLoadSinceLastService != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = "MarcoPolo:TotalLoadSinceLastService", Value = this.TotalLoadSinceLastService });
            }
            if (this.TotalNumberOfWeighings != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = "Balance:TotalNumberOfWeighings", Value = this.TotalNumberOfWeighings });
            }
            if (this.UnitsUsed != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = "MarcoPolo:UnitsUsedForWeighing", Value = this.UnitsUsed });
            }
            if (this.OperatingHours != null)
            {
                // Only the Days and Hours members are shown, so Days 3 and Hours 5 give "3 d : 5
                // h".
                formattedResult.AppendParameter(new Parameter { Key = "Balance:OperatingHours", Value = string.Format("{0} d : {1} h", OperatingHours.Days, OperatingHours.Hours) });
            }
            if (this.BacklightOperatingHours != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = "Balance:BacklightOperatingHours", Value = string.Format("{0} d : {1} h", BacklightOperatingHours.Days, BacklightOperatingHours.Hours) });
            }
            if (this.PowerUpTime != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = "Balance:PowerUpTime", Value = string.Format("{0} d : {1} h : {2} m : {3} s", PowerUpTime.Days, PowerUpTime.Hours, PowerUpTime.Minutes, PowerUpTime.Seconds) });
            }
            if (this.TotalNumberOfLftKeyPresses != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = "MarcoPolo:LftKeyPressed", Value = this.TotalNumberOfLftKeyPresses });
            }
            if (this.TotalNumberOfActiveWeighingProfiles != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = "MarcoPolo:NumberOfActiveWeighingProfiles", Value = this.TotalNumberOfActiveWeighingProfiles });
            }
            if (this.TotalNumberOfUsersLoggedIn != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = "MarcoPolo:NumberOfDifferentUsersLoggedIn", Value = this.TotalNumberOfUsersLoggedIn });
            }
            // Null means the counter list was never read, so the whole interface section is
            // omitted. An empty list still shows the title plus a NoInterfaceUsed row.
            if (this.InterfaceUsageCounters != null)
            {
                formattedResult.AppendTitle(new Title { Key = "MarcoPolo:InterfaceUsageCounters" });
                if (this.InterfaceUsageCounters.Any())
                {

                    foreach (var counter in this.InterfaceUsageCounters)
                    {
                        // The label built in UpdateState is the key and the days in use are the
                        // value. LogicalDeviceID is not written to the result.
                        formattedResult.AppendParameter(new Parameter { Key = counter.PhysicalInterfaceID, Value = counter.DaysInUse });
                    }
                }
                else
                {
                    formattedResult.AppendParameter(new Parameter { Key = "MarcoPolo:NoInterfaceUsed", Value = "" });
                }
            }
        }
    }
}
