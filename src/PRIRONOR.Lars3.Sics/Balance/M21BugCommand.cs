using System.Globalization;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Reads the unit with M21 on firmware that answers with one line only: the unit id is the
    /// last field of the last line, whatever the index.
    /// </summary>
    public class M21BugCommand : StatusCommand
    {
        public M21BugCommand(ISicsClient sicsClient)
            : base(sicsClient, "M21")
        {
        }

        public Unit Unit { get; private set; } = Unit.Gram;

        protected override State OnNewResponse(Response response)
        {
            var state = base.OnNewResponse(response);

            int id;
            if (response.Data.Count < 2 || !int.TryParse(response.Data[response.Data.Count - 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
            {
                throw new ResponseParsingException();
            }

            Unit = Converter.UnitFromId(id);
            return state;
        }
    }
}
