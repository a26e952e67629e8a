namespace PRIRONOR.Lars3.Record
{
    /// <summary>
    /// A named block of key/value entries appended to a record, e.g. the state of a device when a
    /// task started, so that the service database can compare it with a later state.
    /// </summary>
    public class NamedRecordPart : RecordNode
    {
        public string Name => Identifier;

        public NamedRecordPart(string name)
            : base(name)
        {
        }
    }
}
