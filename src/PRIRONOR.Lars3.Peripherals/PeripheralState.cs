/*
 * Base class that holds a peripheral's identity strings and writes its component table into a
 * record. UpdateState refreshes the four properties through IPeripheralInstrumentData one after
 * another. AddI14ContentToRecord turns the I14 reader's rows into a titled six-column table.
 * Subclasses may override UpdateState, CreateRecord and AddI14ContentToRecord.
 */
using PRIRONOR.Lars3.Record;
using Sics = PRIRONOR.Lars3.Sics;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Peripherals
{
    public abstract class PeripheralState
    {
        protected readonly ICore Core;
        protected readonly IPeripheralInstrumentData InstrumentData;
        readonly Sics.Balance.I14Reader _i14Reader;
        public string InstrumentType { get; set; }

        public string SwVersion { get; set; }

        public string Tdnr { get; set; }

        public string SrNumber { get; set; }

        public PeripheralState(ICore core, IPeripheralInstrumentData instrumentData, Sics.Balance.I14Reader i14Reader)
        {
            _i14Reader = i14Reader;
            Core = core;
            InstrumentData = instrumentData;
        }

        /// <summary>
        /// The reads run in order, and an exception leaves earlier properties updated and later
        /// ones unchanged; GetSwVersion and GetTdnr each send their own I3 request.
        /// </summary>
        public virtual async Task UpdateState(CancellationToken cancellationToken)
        {
            InstrumentType = await InstrumentData.GetInstrumentType(cancellationToken);
            SwVersion = await InstrumentData.GetSwVersion(cancellationToken);
            Tdnr = await InstrumentData.GetTdnr(cancellationToken);
            SrNumber = await InstrumentData.GetSerialNumberAsync(cancellationToken);
        }

        public virtual void CreateRecord(string taskName)
        {
        }

        public virtual void AddI14ContentToRecord(ref FormattedResult formattedResult)
        {
            var i14Content = _i14Reader.GetAllI14Entries();
            // A null record, a null reader result or fewer than six rows writes nothing at all,
            // not even the title.
            if (formattedResult == null || i14Content == null || i14Content.Count < 6) return;
            foreach (var row in i14Content)
            {
                for (int i = 0; i < row.Count; i++)
                {
                    // Empty cells get the NAbig text before anything is written, so no table cell
                    // is left blank.
                    if (row[i].Length == 0)
                    {
                        row[i] = PRIRONOR.Lars3.Balance.Properties.Text.NAbig;
                    }
                }
            }

            formattedResult.AppendTitle(new Title { Key = "Balance:ComponentInformation" });
            formattedResult.AppendTableHeader(new TableHeader
            {
                Keys = new string[] { "Balance:Component", "Balance:Name", "Balance:SoftwareId", "Balance:SoftwareVersion", "Balance:SerialNumber", "Balance:Tdnr" }
            });

            // Each I14 row is one column: table row i takes element i of rows 0 to 5. Row 0 sets
            // the row count, rows after the sixth are ignored, and a later row shorter than row 0
            // throws. For example, a row 0 with 3 entries gives 3 table rows.
            for (int i = 0; i < i14Content[0].Count; i++)
            {
                formattedResult.AppendTableRow(new TableRow
                {
                    Values = new string[] { i14Content[0][i], i14Content[1][i], i14Content[2][i], i14Content[3][i], i14Content[4][i], i14Content[5][i] }
                });
            }
        }

        /// <summary>
        /// Returns this instance itself, not a snapshot, so later UpdateState calls show through
        /// it.
        /// </summary>
        public PeripheralState GetState()
        {
            return this;
        }
    }
}
