/*
 * Reads a device's boolean store-results setting, lets the user choose a new mode, writes that
 * mode back, and records the outcome. OnActivateAsync reads the property into ActualMode and
 * copies it to NewMode. The first Proceed call writes NewMode and records the written value in
 * valueToSet. The second Proceed call runs Finish, which builds the record from valueToSet and
 * then raises completion. Cancelling marks the result Canceled instead.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using BalanceRecord = PRIRONOR.Lars3.Balance.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.StoreResultsOnOff
{
    public class StoreResultsOnOffActivity : BaseActivity
    {
        /// <summary>
        /// Deactivate is 0, so it is the default value of any field of this type. Display names
        /// come from the NineFocusText resources.
        /// </summary>
        public enum ActivateDeactivateModes
        {
            /// <summary>
            /// Off mode property.
            /// </summary>
            [Display(ResourceType = typeof(NineFocusText), Name = "Off")]
            Deactivate = 0,

            /// <summary>
            /// On mode property.
            /// </summary>
            [Display(ResourceType = typeof(NineFocusText), Name = "On")]
            Activate = 1
        }

        public StoreResultsOnOffState State
        {
            get => _state;
            set
            {
                _state = value;
                RaisePropertyChanged(()=> State);
            }
        }

        private IDeviceCommunication _deviceCommunication;
        private IRecordService _recordService;

        public ActivateDeactivateModes ActualMode;


        private StoreResultsOnOffActivity.ActivateDeactivateModes _newMode;
        StoreResultsOnOffState _state;
        /// <summary>
        /// Setting this property raises no change notification. OnActivateAsync and the user set
        /// it, and Proceed reads it.
        /// </summary>
        public ActivateDeactivateModes NewMode
        {
            get => _newMode;
            set => _newMode = value;
        }


        public override string Name { get; } = NineFocusText.StoreResultsOnOffTitle;
     

        public StoreResultsOnOffActivity(IDeviceCommunication deviceCommunication, IRecordService recordService)
        {
            _deviceCommunication = deviceCommunication;
            _recordService = recordService;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                var res = await _deviceCommunication.GetProperty(cancellationToken, NineFocusConstants.StoreResultOnOffPropertyAddress);
                // A non-bool result fails at the cast. As with any read error, that is swallowed,
                // so ActualMode and NewMode keep their previous values, initially Deactivate.
                if ((bool)res)
                {
                    ActualMode = ActivateDeactivateModes.Activate;
                }
                else
                {
                    ActualMode = ActivateDeactivateModes.Deactivate;
                }

                NewMode = ActualMode;


            }             
            catch (Exception)
            {
                //ignore
            }
        }

        protected override async Task OnCancelAsync()
        {
            Result = ExecutorResult.Canceled;
            await base.OnCancelAsync();
        }


        /// <summary>
        /// This value is shared between Proceed and CreateRecord. It holds the value written to the
        /// device, or the activation value after a failed write.
        /// </summary>
        bool valueToSet;

        /// <summary>
        /// First call writes the mode (Ready to ReadyToFinish or Error); second call finishes, also
        /// after Error. Any other state, including Working, throws.
        /// </summary>
        public async Task Proceed()
        {
            switch (State)
            {
                case StoreResultsOnOffState.ReadyState:
                    try
                    {
                        if (NewMode == ActivateDeactivateModes.Activate)
                        {
                            valueToSet = true;
                        }
                        else
                        {
                            valueToSet = false;
                        }

                        // WorkingState is set before the write. A Proceed call during the write
                        // therefore falls into the default branch and throws.
                        State = StoreResultsOnOffState.WorkingState;
                        
                        await _deviceCommunication.SetProperty(CancellationTokenSource.Token,
                            NineFocusConstants.StoreResultOnOffPropertyAddress, valueToSet);
                        State = StoreResultsOnOffState.ReadyToFinishState;
                    }
                    catch (Exception)
                    {
                        // Nothing was written: the record reports the device's value read on activation.
                        valueToSet = ActualMode == ActivateDeactivateModes.Activate;
                        State = StoreResultsOnOffState.ErrorState;
                    }
                    break;
                case StoreResultsOnOffState.ReadyToFinishState:
                case StoreResultsOnOffState.ErrorState:
                    await Finish();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The record always gets exactly one Results title and one parameter, whose text is On
        /// when valueToSet is true and Off otherwise.
        /// </summary>
        protected void CreateRecord()
        {
            try
            {
                _recordService.StartRecord(GetType().FullName);

                var conversionDictionary = BalanceRecord.RecordHelper.ConversionDictionary;

                _recordService.AddConversionDictionary(conversionDictionary);

                var result = new Record.FormattedResult();
                result.AppendTitle(new Record.Title {Key = "Base:Results"});

                var mode = valueToSet ? NineFocusText.On : NineFocusText.Off;

                result.AppendParameter(new Record.Parameter2
                {
                    Key = "NineFocus:StoreResultsOnOffTitle",
                    Value = mode
                });

                _recordService.AppendPart(result);
            }
            catch
            {
                //ignore
            }
            finally
            {
                // FinishRecord runs even if StartRecord or any step that builds the record throws,
                // and those exceptions are swallowed.
                _recordService.FinishRecord();
            }
        }

        /// <summary>
        /// The record is written before completion is raised. The awaited task is already complete,
        /// so this method runs synchronously.
        /// </summary>
        public async Task Finish()
        {
            CreateRecord();
            RaiseCompleted();
            await Task.FromResult(0);
        }
    }
}
