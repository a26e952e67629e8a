namespace PRIRONOR.Lars3.Testing.TestingBalanceUserInterface
{
    /// <summary>
    /// Status codes of one verification step, as kept in the int Status of a test step result.
    /// </summary>
    public static class VerificationStatus
    {
        /// <summary>
        /// The step has not been checked yet.
        /// </summary>
        public const int NotChecked = 0;

        /// <summary>
        /// The step passed.
        /// </summary>
        public const int Passed = 1;

        /// <summary>
        /// The step failed.
        /// </summary>
        public const int Failed = 2;
    }
}
