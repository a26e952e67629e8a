namespace PRIRONOR.Lars3.Sics.FirmwareUpdater
{
    /// <summary>
    /// Reads the hardware identification that selects the matching firmwares, e.g.
    /// "XP3101 A "HW-1234"". The boot monitor answers it too.
    /// </summary>
    public class HardwareIdentificationCommand : SicsCommand
    {
        public const string CommandCode = "XP3101";

        public HardwareIdentificationCommand(ISicsClient sicsClient)
            : base(sicsClient, CommandCode, (string)null)
        {
        }

        /// <summary>
        /// Null until the reply has arrived.
        /// </summary>
        public string HardwareId { get; private set; }

        protected override void OnExecuting()
        {
            HardwareId = null;
        }

        protected override State OnNewResponse(Response response)
        {
            if (response.Data.Count != 2 || response.Data[0] != "A")
            {
                throw new CommandFailedException(response, "Hardware identification failed: " + response);
            }

            HardwareId = response.Data[1];
            return State.Finished;
        }
    }
}
