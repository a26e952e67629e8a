/*
 * Lets the user change the balance's factory language. Activation loads the supported languages
 * and the current factory language, which becomes both the saved value and the initial selection.
 * Connector failures surface as ConnectionRequiredException, and other failures are wrapped with
 * the busy-instrument text. Finish writes and records the selection only when it differs from the
 * saved value, and moves State through Downloading to Finished, or to Error if the write or the
 * record fails.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Activity;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class FactoryLanguageActivity : BaseActivity
    {
        protected readonly IBalance _balance;
        private readonly IRecordService _recordService;

        private IEnumerable<Language> _supportedLanguages;
        /// <summary>
        /// The factory language read on activation. HasUnsavedData compares it with
        /// SelectedLanguage, and Finish does not update it.
        /// </summary>
        private Language _savedLanguage;
        private FactoryLanguageState _state = FactoryLanguageState.Editing;

        public override string Name => Text.FactoryLanguageTitle;

        public FactoryLanguageState State
        {
            get { return _state; }
            set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        public IEnumerable<Language> SupportedLanguages
        {
            get { return _supportedLanguages; }
            private set
            {
                if (!Equals(_supportedLanguages, value))
                {
                    _supportedLanguages = value;
                    RaisePropertyChanged(nameof(SupportedLanguages));
                    RaisePropertyChanged(nameof(HasUnsavedData));
                }
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification, so HasUnsavedData is not re-raised
        /// when the selection changes.
        /// </summary>
        public Language SelectedLanguage { get; set; }

        public FactoryLanguageActivity(IBalance balance, IRecordService recordService)
        {
            _balance = balance;
            _recordService = recordService;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                this.SupportedLanguages = await _balance.GetSupportedLanguagesAsync(cancellationToken);
                _savedLanguage = await _balance.GetFactoryLanguageAsync(cancellationToken);
                this.SelectedLanguage = _savedLanguage;
            }
            catch (Connector.ConnectorException)
            {
                // ConnectorException is caught before the general Exception clause, so a lost
                // connection is reported as ConnectionRequiredException rather than as a busy
                // instrument.
                throw new ConnectionRequiredException();
            }
            catch (Exception ex)
            {
                throw new Exception(Text.InstrumentBusyInstruction, ex);
            }
        }

        public async Task Finish()
        {
            // When the selection is unchanged, the write and the record are skipped, but the
            // activity still completes as Passed and Finished.
            if(this.HasUnsavedData)
            {
                State = FactoryLanguageState.Downloading;

                try
                {
                    // The write uses the activity's own CancellationTokenSource rather than an
                    // activation token.
                    CurrentTask = _balance.SetFactoryLanguageAsync(SelectedLanguage, CancellationTokenSource.Token);
                    await CurrentTask;

                    //set record
                    _recordService.StartRecord(this.GetType().FullName);

                    var result = new FormattedResult();
                    result.AppendTitle(new Title { Key = "Balance:Data" });
                    result.AppendParameter(new Parameter() { Key = "Balance:DefaultLanguage", Value = SelectedLanguage.Name });

                    _recordService.AppendPart(result);
                    _recordService.FinishRecord();
                }
                catch (Exception)
                {
                    // State becomes Error before the rethrow; the view model treats Error as
                    // editable, so the user can try again.
                    State = FactoryLanguageState.Error;
                    throw;
                }
            }

            Result = ExecutorResult.Passed;
            State = FactoryLanguageState.Finished;
            RaiseCompleted();
        }

        /// <summary>
        /// Uses static Equals, so two nulls count as no change, and a null on only one side counts
        /// as a change.
        /// </summary>
        public override bool HasUnsavedData => !Equals(_savedLanguage, SelectedLanguage);
    }
}
