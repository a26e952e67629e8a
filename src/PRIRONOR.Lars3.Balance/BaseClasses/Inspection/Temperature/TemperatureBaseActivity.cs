/*
 * Polls the balance's load-cell temperature every half second while active and derives a drift
 * rate from the last minute of readings. A one-shot Timer fires Callback, which posts Update onto
 * the synchronization context captured in the constructor. Each Update that succeeds or fails on
 * the connector re-arms the timer, so only one poll is pending at a time. Polling starts with the
 * Update made during activation and stops on deactivation or on any other failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Inspection.Temperature
{
    public class TemperatureBaseActivity : BaseActivity
    {
        public override string Name => Text.DeviceTemperatureTitle;

        private const int UpdateInterval = 500;
        private const int MinimumDriftInterval = 10;
        private readonly IBalance _balance;
        private readonly IEventNotifier _eventNotifier;
        private readonly SynchronizationContext _context;
        private readonly Timer _timer;
        /// <summary>
        /// Limits ConnectionRequiredEvent to one per run of failed polls; a successful Update
        /// clears it.
        /// </summary>
        private bool _disconnectPublished;

        public decimal? TemperatureOne { get; private set; }

        public decimal? Drift { get; private set; }

        private readonly List<Tuple<DateTime, decimal>> _temperatures = new List<Tuple<DateTime, decimal>>();

        public TemperatureBaseActivity(IBalance balance, IEventNotifier eventNotifier)
        {
            _balance = balance;
            _eventNotifier = eventNotifier;
            // Null when the activity is created on a thread without a synchronization context;
            // Callback then does nothing, so no reading follows the first.
            _context = SynchronizationContext.Current;
            _timer = new Timer(Callback);
        }

        private void Callback(object state)
        {
            _context?.Post(async o =>
            {
                try
                {
                    await Update();
                }
                catch (ConnectorException)
                {
                    if (!_disconnectPublished)
                    {
                        _eventNotifier.Publish(new ConnectionRequiredEvent());
                        _disconnectPublished = true;
                    }
                }
                catch (Exception)
                {
                }
            }, null);
        }

        protected async Task Update()
        {
            try
            {
                TemperatureOne = await _balance.GetLoadCellTemperature(CancellationTokenSource.Token);

                if (TemperatureOne != null)
                {
                    _temperatures.Add(new Tuple<DateTime, decimal>(DateTime.Now, TemperatureOne.Value));
                }

                // Drops samples older than one minute from the front, keeping the list in time
                // order.
                while (_temperatures.Count > 0 && _temperatures.First().Item1.AddMinutes(1) < DateTime.Now)
                    _temperatures.RemoveAt(0);

                // Drift needs at least two samples and an oldest sample over 10 seconds old, and
                // is the change per minute between oldest and newest. Example: 20.00 at t and
                // 20.30 at t+30 s give 0.30 / 0.5 = 0.60 per minute.
                if (_temperatures.Count > 1 && _temperatures.First().Item1.AddSeconds(MinimumDriftInterval) < DateTime.Now)
                {
                    var timeSpan = _temperatures.Last().Item1 - _temperatures.First().Item1;
                    var temperatureSpan = _temperatures.Last().Item2 - _temperatures.First().Item2;

                    Drift = temperatureSpan/(decimal)timeSpan.TotalMinutes;
                }
                else
                {
                    Drift = null;
                }

                _disconnectPublished = false;
                // A period of -1 makes the timer one-shot, so the next tick is armed only after
                // this poll finishes.
                _timer.Change(UpdateInterval, -1);
            }
            catch (ConnectorException)
            {
                _timer.Change(UpdateInterval, -1);
                throw;
            }
            catch (Exception)
            {
                // Other failures clear both values and do not re-arm the timer, so polling stops
                // until the next activation.
                TemperatureOne = null;
                Drift = null;
                throw;
            }
            finally
            {
                RaisePropertyChanged(nameof(TemperatureOne));
                RaisePropertyChanged(nameof(Drift));
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Non-approved models are read directly. Approved models are read only when
                // already in service mode; otherwise no reading is taken and the timer never
                // starts.
                var balanceModeOk = !await _balance.IsApprovedModel(cancellationToken);
                if (!balanceModeOk)
                {
                    balanceModeOk = await _balance.GetBalanceModeAsync(cancellationToken) == BalanceMode.Service;
                }

                if (balanceModeOk)
                {
                    await Update();
                }
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception ex)
            {
                throw new Exception(Text.InstrumentBusyInstruction, ex);
            }

            await base.OnActivateAsync(cancellationToken);
        }

        protected override void OnDeactivate()
        {
            // Infinite due time and period cancel any pending tick.
            _timer.Change(-1, -1);
            base.OnDeactivate();
        }

        public void Finish()
        {
            RaiseCompleted();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
