/*
 * Plain data holder for one pump test step's identifier text and status.
 */
namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule {
    public class Ql3PumpTestStepResult : IQl3PumpTestStepResult {
        public string IdentifierText { get; set; }
        public int Status { get; set; }
    }
}
