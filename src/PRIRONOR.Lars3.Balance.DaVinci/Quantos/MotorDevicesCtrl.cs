/*
 * Drives the pin, the dosing lift and the sample changer of a modular balance by sending commands
 * over an ISicsClient, and reports progress through one state value. Each command helper sets the
 * state to Running, then to Ready on success or to Error on failure, with the exception text kept
 * in DeviceMessage. Callers therefore read the state after awaiting instead of catching
 * exceptions. Every state assignment raises MotorStateChanged, so one public call usually produces
 * several notifications. The pin-step methods and SaveTheNewCouplingPos share _actValue, the lift
 * methods share _internalLiftError, and all commands use the token of the one
 * CancellationTokenSource given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    public class MotorDevicesCtrl : ObservableObject
    {
        /// <summary>
        /// Device ids passed as the first argument of the position commands; the read and move
        /// helpers below select a motor only through these values.
        /// </summary>
        private const int OpeningDeviceId = 6;
        private const int DosingLiftDeviceId = 5;
        private const int AutoSamplerDeviceId = 8;

        private readonly ISicsClient _sicsClient;
        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Set by MoveLift for its callers; it is reset at the start of every MoveLift call, so it
        /// only describes the most recent lift move.
        /// </summary>
        private bool _internalLiftError = false;
        /// <summary>
        /// Last pin position in use, rounded and stepped by the up and down methods and read back
        /// after each string-based pin move. SaveTheNewCouplingPos derives the saved value from it,
        /// so it must follow a pin step.
        /// </summary>
        private decimal _actValue = 0.0M;
        private MotorDevicesCtrlState _motorDevicesCtrlState;
        private IModularBalance _modularBalance;

        public event EventHandler MotorStateChanged;

        /// <summary>
        /// The setter raises the event on every assignment, even when the value does not change, so
        /// listeners see each Running, Ready or Error transition.
        /// </summary>
        public MotorDevicesCtrlState MotorDevicesCtrlState { get {return _motorDevicesCtrlState;} set{ _motorDevicesCtrlState = value; MotorDeviceCtrlStateChanged(this, EventArgs.Empty); }   }

        /// <summary>
        /// Holds the message of the most recent failure; successful calls do not clear it, so it is
        /// only meaningful while the state is Error.
        /// </summary>
        public String DeviceMessage = "";

        public MotorDevicesCtrl(ISicsClient sicsClient, IModularBalance modularBalance, CancellationTokenSource cancellationTokenSource)
        {
            if (sicsClient == null) throw new ArgumentNullException("sicsClient");

            if (null == modularBalance) throw new ArgumentNullException("modularBalance");

            if (cancellationTokenSource == null) throw new ArgumentNullException("cancellationTokenSource");
            this._cancellationTokenSource = cancellationTokenSource;

            this._sicsClient = sicsClient;
            this._modularBalance = modularBalance;
        }

        /// <summary>
        /// The helpers report failure through the state instead of throwing, so a failed lift move
        /// does not stop the sequence. An exception from any step, such as the autosampler query,
        /// ends the sequence without reaching the caller.
        /// </summary>
        public async Task MoveAllDevicesToHome()
        {
            try
            {
                await MoveLiftToHomePos();

                bool hasAutoSampler = await this._modularBalance.HasAutoSampler(_cancellationTokenSource.Token);

                // FetchVial(0) first sends the same lift command as MoveLiftToHomePos before
                // moving the sample changer.
                if (hasAutoSampler)
                    await FetchVial(0);

                await UnlockHead();
            }
            catch (Exception) { }
        }

        public async Task LockHead()
        {
            // LockHead sends pin value 1 and UnlockHead sends 0 through the integer overload,
            // which uses a different command from the string overload.
            await MovePin(1);
        }

        public async Task UnlockHead()
        {
            await MovePin(0);
        }

        public async Task MoveLiftToSafePos()
        {
            // Position 2 is tried with ignoreError, so an ordinary command failure leaves the
            // state Ready and only sets _internalLiftError.
            await MoveLift(2, ignoreError: true);

            if (_internalLiftError)
            {
                // The flag together with Error comes from the response branch in MoveLift that
                // flags data field 1; in that case nothing further is moved.
                if (this.MotorDevicesCtrlState == MotorDevicesCtrlState.Error)
                    return;

                // Reached only for an ignored failure: the lift is sent to position 0 and
                // VialRequested is set afterwards, whatever the result of that move.
                await MoveLift(0);

                this.MotorDevicesCtrlState = MotorDevicesCtrlState.VialRequested;

            }
            
        }

        public async Task MotorTest()
        {
            // Position 30 lies inside the 0 to 31 range accepted by MoveSampleChangerToPos.
            await MoveSampleChangerToPos(30);

        }
       
        public async Task MoveLiftToHomePos()
        {
             await MoveLift(0);
        }

        public async Task MovePinOPointOneMmUp()
        {
            // The reading is rounded to one decimal before stepping; for example a reading of 5.27
            // gives 5.3 − 0.1 = 5.2, which passes both checks and is sent as "5.2".
            this._actValue = Math.Round(Decimal.Parse(await GetActPosition(OpeningDeviceId), CultureInfo.InvariantCulture), 1) - 0.1M;

            // A target below 1.0 triggers LockHead and a fresh reading, so the step starts again
            // from the locked pin position.
            if (_actValue < 1.0M)
            {
                await LockHead();
                this._actValue = Math.Round(Decimal.Parse(await GetActPosition(OpeningDeviceId), CultureInfo.InvariantCulture), 1) - 0.1M;
            }

            // Targets below 4.3 are not sent; _actValue is set back to the unstepped rounded
            // reading before HighestPositionReached is reported.
            if (_actValue < 4.3M)
            {
                this._actValue = Math.Round(Decimal.Parse(await GetActPosition(OpeningDeviceId), CultureInfo.InvariantCulture), 1);
                this.MotorDevicesCtrlState = MotorDevicesCtrlState.HighestPositionReached;
                return;
            }

           await MovePin(_actValue.ToString(CultureInfo.InvariantCulture));
        }

        public async Task MovePinOPointOneMmDown()
        {
            // Moving down adds 0.1; a reading of 5.27 gives 5.4, which is sent, while a reading of
            // 5.75 gives 5.9 and stops at the check below.
            this._actValue = Math.Round(Decimal.Parse(await GetActPosition(OpeningDeviceId), CultureInfo.InvariantCulture), 1) + 0.1M;
            if (_actValue < 1.0M)
            {
                await LockHead();
                
                this._actValue = Math.Round(Decimal.Parse(await GetActPosition(OpeningDeviceId), CultureInfo.InvariantCulture), 1) + 0.1M;
            }
            // 5.8 is the upper bound here, matching the bound SaveTheNewCouplingPos checks before
            // saving.
            if (_actValue > 5.8M)
            {
                this._actValue = Math.Round(Decimal.Parse(await GetActPosition(OpeningDeviceId), CultureInfo.InvariantCulture), 1);
                this.MotorDevicesCtrlState = MotorDevicesCtrlState.LowestPositionReached;
                return;
            }

            await MovePin(_actValue.ToString(CultureInfo.InvariantCulture));
        }

        public async Task<string> SaveTheNewCouplingPos()
        {

            // The saved value is 0.3 below the last pin value. For example 5.05 becomes 4.75, is
            // saved as 4.8 because decimal.Round rounds a midpoint to the even digit, and "4.75"
            // is returned.
            _actValue = _actValue - 0.3M;

            // Above 5.8 nothing is saved and the head stays locked; only the string is returned.
            if (_actValue > 5.8M)
            {
                return _actValue.ToString(CultureInfo.InvariantCulture);
            }

            // Values below 4.0 are clamped, so a last pin value of 4.2 gives 3.9 and 4.0 is saved.
            if (_actValue < 4.0M)
            {
                _actValue = 4.0M;
            }
            // Device id 1 is passed here as a literal, not one of the device-id constants.
            await SaveActValueToDevice(1, decimal.Round(_actValue, 1));

            await UnlockHead();

            return _actValue.ToString(CultureInfo.InvariantCulture);
        }

        private async Task SaveActValueToDevice(int deviceId, decimal actValue)
        {
            MotorDevicesCtrlState = MotorDevicesCtrlState.Running;

            try
            {
                // The shorter 3-second timeout fits a value write, whereas the motor moves below
                // allow 20 to 60 seconds.
                await new StatusCommand(_sicsClient, "XM1101")
                {
                    TimeoutMs = 3000
                }
                .AddArgument(deviceId)
                .AddArgument(actValue.ToString(CultureInfo.InvariantCulture))
                .ExecuteAsync(_cancellationTokenSource.Token);

                MotorDevicesCtrlState = MotorDevicesCtrlState.Ready;
                return;

            }
            catch (Exception e)
            {
                DeviceMessage = e.Message;
            }

            MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
        }

        public async Task MoveLiftToDosePos()
        {
            await MoveLift(2, ignoreError: true);

            // The added Error check makes this return after a flagged failure just as
            // MoveLiftToSafePos does; position 3 is requested only when position 2 succeeded.
            if (_internalLiftError || this.MotorDevicesCtrlState == MotorDevicesCtrlState.Error)
            {
                if (this.MotorDevicesCtrlState == MotorDevicesCtrlState.Error)
                    return;

                await MoveLift(0);

                this.MotorDevicesCtrlState = MotorDevicesCtrlState.VialRequested;

            }
            else
            {
                await MoveLift(3);
            }
           
        }

        public async Task MoveLiftToLowestPos()
        {
            await MoveLift(2, ignoreError: true);

            // Position 1 is used only after an ignored failure at position 2. After a successful
            // move to 2, the lift returns to 0 and VialNotAllowed is reported.
            if (_internalLiftError && this.MotorDevicesCtrlState != MotorDevicesCtrlState.Error)
            {
                await MoveLift(1);
            }
            else
            {
                if (this.MotorDevicesCtrlState == MotorDevicesCtrlState.Error)
                    return;

                await MoveLift(0);

                // The Ready check keeps an Error from the move to position 0 visible instead of
                // replacing it.
                if (this.MotorDevicesCtrlState==MotorDevicesCtrlState.Ready)
                    this.MotorDevicesCtrlState = MotorDevicesCtrlState.VialNotAllowed;
            }
            
        }

        private async Task MovePin(int pos)
        {
            MotorDevicesCtrlState = MotorDevicesCtrlState.Running;

            try
            {
                await new StatusCommand(_sicsClient, "XM0052")
                {
                    TimeoutMs = 30000
                }
                .AddArgument(pos)
                .ExecuteAsync(_cancellationTokenSource.Token);

                MotorDevicesCtrlState = MotorDevicesCtrlState.Ready;
                return;

            }
            catch (Exception e)
            {
                DeviceMessage = e.Message;
            }

            MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
        }

        public async Task MovePin(string pos)
        {
            MotorDevicesCtrlState = MotorDevicesCtrlState.Running;

            try
            {
                // The same command code is used with one argument as a position read in
                // GetActPosition and with a device id and target as a move here.
                await new StatusCommand(_sicsClient, "XM0041")
                {
                    TimeoutMs = 30000
                }
                .AddArgument(OpeningDeviceId)
                .AddArgument(pos)
                .ExecuteAsync(_cancellationTokenSource.Token);
                MotorDevicesCtrlState = MotorDevicesCtrlState.Ready;

                // The read-back changes the state to Running and back to Ready; if it fails, the
                // empty string makes the parse throw, so the state ends as Error even though the
                // move command succeeded.
                this._actValue =  Decimal.Parse(await GetActPosition(OpeningDeviceId), CultureInfo.InvariantCulture);

                return;

            }
            catch (Exception e)
            {
                DeviceMessage = e.Message;
            }

            MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
        }

        private async Task MoveLift(int pos, bool ignoreError = false)
        {
            // Cleared first so that a flag left over from an earlier call cannot influence callers
            // that check it after this move.
            this._internalLiftError = false;
            MotorDevicesCtrlState = MotorDevicesCtrlState.Running;
            try
            {
                await new StatusCommand(_sicsClient, "XM0058")
                {
                    TimeoutMs = 30000
                }
                .AddArgument(pos)

                .ExecuteAsync(_cancellationTokenSource.Token);
                
                MotorDevicesCtrlState = MotorDevicesCtrlState.Ready;
                return;
            }
            catch (CommandFailedException e)
            {
                // The null-conditional count makes the comparison false when the response or its
                // data is missing, so those cases fall through to the later branches.
                if ((e.Response?.Data?.Count >= 2) && (e.Response.Data[1] == "1")) //RUNNING
                {
                    DeviceMessage = e.Message;
                    this._internalLiftError = true;
                   
                    MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
                }
                else if (e.Response?.Data?.Count >= 1 && e.Response.Data[0] == "I")
                {
                    DeviceMessage = e.Message;
                    MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
                }
                else
                {
                    if (!ignoreError)
                    {
                        DeviceMessage = e.Message;
                        MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
                    }
                    else
                    {
                        // State is Ready here although the move failed, so callers must check
                        // _internalLiftError rather than the state alone.
                        _internalLiftError = true;
                        MotorDevicesCtrlState = MotorDevicesCtrlState.Ready;
                    }
                }
            }
            catch (Exception e)
            {
               
                // Errors other than CommandFailedException are never ignored and leave
                // _internalLiftError false.
                DeviceMessage = e.Message;
                MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
            }

           
        }

        public async Task FetchVial(int pos)
        {
            MotorDevicesCtrlState = MotorDevicesCtrlState.Running;

            try
            {
                // The lift is sent to position 0 before the sample changer moves; if that command
                // fails, the changer command is not sent.
                await new StatusCommand(_sicsClient, "XM0058")
                {
                    TimeoutMs = 30000
                }
                .AddArgument(0)
                .ExecuteAsync(_cancellationTokenSource.Token);

                // The vial index is sent unchecked; MoveSampleChangerToPos checks its own range,
                // but this method does not.
                await new StatusCommand(_sicsClient, "XM0055")
                {
                    TimeoutMs = 60000
                }
                .AddArgument(pos)
                .ExecuteAsync(_cancellationTokenSource.Token);

                MotorDevicesCtrlState = MotorDevicesCtrlState.Ready;
                return;
            }
            catch (Exception e)
            {
                DeviceMessage = e.Message;
            }

            MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
        }

        public async Task MoveSampleChangerToPos(int pos)
        {
            // Out-of-range positions set WrongParameter without sending a command or changing
            // DeviceMessage.
            if (pos < 0 || pos > 31)
            {
                this.MotorDevicesCtrlState = MotorDevicesCtrlState.WrongParameter;
                return;
            }

           this.MotorDevicesCtrlState =  MotorDevicesCtrlState.Running;

            decimal relPos;

            try
            {
                // A failed radius read returns an empty string, which makes this parse throw, so
                // the caught path below reports Error instead of moving. The parse uses the
                // invariant culture, like the pin readings.
                Decimal tableRadius = Decimal.Parse(await this.GetSampleChangerRadius(), CultureInfo.InvariantCulture);

                this.MotorDevicesCtrlState = MotorDevicesCtrlState.Running;

                // The table is divided into 31 steps, shifted back by 1. For example, a radius of
                // 62 gives 30 × 2 − 1 = 59 for position 30, while position 0 gives −1 and is
                // raised to the 0.2 minimum.
                relPos = (pos * (tableRadius / 31)) - 1M;

                if (relPos < 0.2M)
                {
                    relPos = 0.2M;
                }
                
                relPos = Decimal.Round(relPos, 2);
            }
            catch (Exception e)
            {
                DeviceMessage = e.Message;
                MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
                return;
            }

            //Gerät fahren
            MotorDevicesCtrlState = MotorDevicesCtrlState.Running;

            try
            {
                // The computed value is sent as an absolute target for the autosampler device with
                // a 60-second timeout.
                await new StatusCommand(_sicsClient, "XM0041")
                {
                    TimeoutMs = 60000
                }
                .AddArgument(AutoSamplerDeviceId)
                .AddArgument(relPos)
                .ExecuteAsync(_cancellationTokenSource.Token);
                

                MotorDevicesCtrlState = MotorDevicesCtrlState.Ready;

                return;
            }
            catch (Exception e)
            {
                DeviceMessage = e.Message;
            }
            MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
        }

        public async Task<string> GetLowestPinPosition()
        {
            return await GetLowestPosition(OpeningDeviceId);
        }

        public async Task<string> GetLowestDosingLiftPosition()
        {
            return await GetLowestPosition(DosingLiftDeviceId);
        }

        /// <summary>
        /// The radius is the field that GetLowestPosition returns for the autosampler device, so it
        /// uses the same read and the same failure handling.
        /// </summary>
        private async Task<string> GetSampleChangerRadius()
        {
            return await GetLowestPosition(AutoSamplerDeviceId);
        }

        public async Task MoveDosingLiftToRelativePosition(string position)
        {
            decimal relPos;

            // A string that does not parse under the invariant culture sets Error without touching
            // DeviceMessage.
            if (Decimal.TryParse(position, NumberStyles.Number, CultureInfo.InvariantCulture, out relPos))
            {
                MotorDevicesCtrlState = MotorDevicesCtrlState.Running;

                //holt die maxLiftpos laut Gerät
                try
                {
                    // Both readings are parsed with the invariant culture; an empty string from a
                    // failed read throws and ends in Error.
                    var maxLiftPos = Decimal.Parse(await GetLowestDosingLiftPosition(), CultureInfo.InvariantCulture);

                    var actualDosingLiftPos = Decimal.Parse(await GetActDosingLiftPosition(), CultureInfo.InvariantCulture);


                    // Requests that come within 0.5 of the limit are reduced to limit − 0.8. For
                    // example, with a limit of 10 a request of 9.8 becomes 9.2.
                    if(maxLiftPos - relPos <= 0.5M)
                    {
                        relPos = maxLiftPos - 0.8M;
                    }

                    //gibt es die Position?
                    if (actualDosingLiftPos + relPos > maxLiftPos - 0.5M)
                    {
                        DeviceMessage = DaVinciText.PositionUnreachable;
                        MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
                        return;
                    }

                    //set to new Pos relvative
                    relPos += actualDosingLiftPos;

                    //Gerät fahren
                    MotorDevicesCtrlState = MotorDevicesCtrlState.Running;

                    await new StatusCommand(_sicsClient, "XM0041")
                    {
                        TimeoutMs = 20000
                    }
                    .AddArgument(DosingLiftDeviceId)
                    .AddArgument(relPos)
                    .ExecuteAsync(_cancellationTokenSource.Token);

                    MotorDevicesCtrlState = MotorDevicesCtrlState.Ready;

                    return;
                }
                catch (Exception e)
                {
                    DeviceMessage = e.Message;
                }

                MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
            }
            else
                MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
        }

        /// <summary>
        /// The response must have six or seven fields, and field 3 is taken as the limit. On any
        /// failure the state ends as Error and an empty string is returned, so callers that parse
        /// the result throw in turn.
        /// </summary>
        private async Task<string> GetLowestPosition(int deviceId)
        {
            this.MotorDevicesCtrlState = MotorDevicesCtrlState.Running;
            string maxPosition = "";

            try
            {
                await new ListReadCommand(
                        _sicsClient,
                        (IReadOnlyList<String> data) =>
                        {
                            if (data.Count < 6 || data.Count > 7)
                                throw new ResponseParsingException();
                            maxPosition = data[3];
                        },
                        "XM1092"
                    )
                    .AddArgument(deviceId)
                    .ExecuteAsync(_cancellationTokenSource.Token);

                this.MotorDevicesCtrlState = MotorDevicesCtrlState.Ready;
                return maxPosition;
            }
            catch (Exception e)
            {
                DeviceMessage = e.Message;
            }
            this.MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
            return "";
        
        }

        public async Task<string> GetActPinPosition()
        {
            return await GetActPosition(OpeningDeviceId);
        }

        private async Task<string> GetActDosingLiftPosition()
        {
            return await GetActPosition(DosingLiftDeviceId);
        }

        /// <summary>
        /// The sender passed through is this controller, since the property setter passes this.
        /// </summary>
        private void MotorDeviceCtrlStateChanged(object sender, EventArgs e)
        {
            MotorStateChanged?.Invoke(sender, e);
        }
        /// <summary>
        /// The response must have exactly three fields, and field 2 is returned as text; the
        /// callers parse it with the invariant culture. On failure the state ends as Error and an
        /// empty string is returned.
        /// </summary>
        private async Task<string> GetActPosition(int deviceId)
        {

            this.MotorDevicesCtrlState = MotorDevicesCtrlState.Running;

            string answerString = "";
            try
            {
                await new ListReadCommand(
                        _sicsClient,
                        (IReadOnlyList<String> data) =>
                        {
                            if (data.Count != 3)
                                throw new ResponseParsingException();
                            answerString = data[2];
                        },
                        "XM0041"
                    )
                    .AddArgument(deviceId)
                    .ExecuteAsync(_cancellationTokenSource.Token);

                this.MotorDevicesCtrlState = MotorDevicesCtrlState.Ready;
                return answerString;
            }
            catch (Exception e)
            {
                DeviceMessage = e.Message;
            }

            this.MotorDevicesCtrlState = MotorDevicesCtrlState.Error;
            return "";
        }
    }
}
