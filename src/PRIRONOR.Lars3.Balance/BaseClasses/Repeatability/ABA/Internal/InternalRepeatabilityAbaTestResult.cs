namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.Internal
{
    /// <summary>
    /// The ABA readings of one series of the internal ABA repeatability test, with the outcome of
    /// the series.
    /// </summary>
    public class InternalRepeatabilityAbaTestResult : RepeatabilityAbaTestResult
    {
        private ExecutorResult? _errorResult;
        private TestResult _errorTestResult;

        public InternalRepeatabilityAbaTestResult(int seriesNumber)
        {
            SeriesNumber = seriesNumber;
        }

        /// <summary>
        /// 1 for the first series.
        /// </summary>
        public int SeriesNumber { get; }

        /// <summary>
        /// Passed or Failed by the verdict of the series, NotAvailable while it runs; an error set
        /// on the series overrides the verdict.
        /// </summary>
        public ExecutorResult ExecutorResult
        {
            get
            {
                if (_errorResult.HasValue)
                {
                    return _errorResult.Value;
                }

                switch (TestResult)
                {
                    case TestResult.Passed:
                        return ExecutorResult.Passed;
                    case TestResult.Failed:
                        return ExecutorResult.Failed;
                    default:
                        return ExecutorResult.NotAvailable;
                }
            }
        }

        public void SetTimeoutError()
        {
            SetError(ExecutorResult.Timeout, TestResult.Timeout);
        }

        public void SetCanceledError()
        {
            SetError(ExecutorResult.Canceled, TestResult.Cancelled);
        }

        public void SetFailedError()
        {
            SetError(ExecutorResult.Failed, TestResult.Failed);
        }

        private void SetError(ExecutorResult executorResult, TestResult testResult)
        {
            _errorResult = executorResult;
            _errorTestResult = testResult;
            TestResult = testResult;
            RaisePropertyChanged(nameof(ExecutorResult));
        }

        protected override void Evaluate()
        {
            base.Evaluate();
            if (_errorResult.HasValue)
            {
                if (TestMeasurements.Count == 0)
                {
                    // A reset series starts without the error of the run before.
                    _errorResult = null;
                }
                else
                {
                    // The error stays the verdict of the series.
                    TestResult = _errorTestResult;
                }
            }
            RaisePropertyChanged(nameof(ExecutorResult));
        }
    }
}
