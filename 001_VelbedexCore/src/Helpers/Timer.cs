using System;
using System.Threading.Tasks;
using System.Threading;

namespace Velbedex.Core.Helpers
{
    /// <summary>
    /// A delay-based timer that runs on Task.Delay, not a system timer. The tick runs on whatever
    /// context resumes the await.
    /// </summary>
    public class Timer
    {
        public TimeSpan Interval
        {
            get
            {
                return _interval;
            }

            set
            {
                // A zero interval is ignored so the loop can never spin without delay. A change
                // takes effect on the next wait.
                if (value != TimeSpan.Zero)
                {
                    _interval = value;
                }
            }
        }

        private bool _timerRunning;
        private TimeSpan _interval;
        private Action tick;
        private bool runOnce;
        private CancellationTokenSource _cancellationTokenSource;

        public Timer(TimeSpan interval, Action tick, bool runOnce = false)
        {
            // A zero interval is refused, as the Interval setter ignores one, since Start would
            // then spin without delay.
            if (interval == TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(interval));
            }
            _interval = interval;
            this.tick = tick;
            this.runOnce = runOnce;
        }

        public Timer Start()
        {
            // Calling Start while running does nothing, so two loops never run at once. It returns
            // the instance so calls can be chained.
            if (!_timerRunning)
            {
                _timerRunning = true;
                _cancellationTokenSource = new CancellationTokenSource();
                RunTimer();
            }
            return this;
        }

        public void Stop()
        {
            _timerRunning = false;

            if (_cancellationTokenSource != null)
            {
                // Cancelling makes the pending Delay throw TaskCanceledException inside the task
                // that RunTimer returned.
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
        }

        private async Task RunTimer()
        {
            while (_timerRunning)
            {
                await Task.Delay(_interval, _cancellationTokenSource.Token);
                // Checked again after the wait so a Stop made during the delay suppresses the
                // tick.
                if (_timerRunning)
                {
                    if (runOnce)
                    {
                        // With runOnce the timer stops before its one tick, so the tick itself or
                        // a later Start runs it again, in a loop of its own.
                        Stop();
                        tick.Invoke();
                        return;
                    }
                    try
                    {
                        tick.Invoke();
                    }
                    catch
                    {
                        // A tick that throws ends the loop, so the timer stops and a later Start
                        // runs it again.
                        Stop();
                        throw;
                    }
                }
            }
        }
    }
}
