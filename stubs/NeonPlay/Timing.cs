// Framework replacement: small working stand-in of the framework's timing manager and game-time timer (not the real framework).
using System;
using System.Collections.Generic;
using NeonPlay.Timing.Timer;
using UnityEngine;

namespace NeonPlay.Timing
{
    // Counts its started timers down by game time each frame.
    public class TimingManager : Manager
    {
        private readonly List<UpdateDependentTimer> timers = new List<UpdateDependentTimer>();

        public void StartTimer(UpdateDependentTimer timer)
        {
            timer.Start();
            if (!timers.Contains(timer))
            {
                timers.Add(timer);
            }
        }

        private void Update()
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(Time.deltaTime);
            foreach (UpdateDependentTimer timer in timers.ToArray())
            {
                if (!timer.Tick(elapsed))
                {
                    timers.Remove(timer);
                }
            }
        }
    }
}

namespace NeonPlay.Timing.Timer
{
    public class UpdateDependentTimer
    {
        public class Callbacks
        {
            public Callbacks(Action<UpdateDependentTimer> onComplete)
            {
                OnComplete = onComplete;
            }

            public Action<UpdateDependentTimer> OnComplete { get; }
        }

        private readonly TimeSpan duration;
        private readonly Callbacks callbacks;
        private bool running;

        public UpdateDependentTimer(TimeSpan duration, Callbacks callbacks)
        {
            this.duration = duration;
            this.callbacks = callbacks;
            timeRemaining = duration;
        }

        public TimeSpan timeRemaining { get; private set; }

        public void Cancel()
        {
            running = false;
            timeRemaining = TimeSpan.Zero;
        }

        internal void Start()
        {
            timeRemaining = duration;
            running = true;
        }

        // Returns whether the timer is still running after this tick.
        internal bool Tick(TimeSpan elapsed)
        {
            if (!running)
            {
                return false;
            }
            timeRemaining -= elapsed;
            if (timeRemaining > TimeSpan.Zero)
            {
                return true;
            }
            timeRemaining = TimeSpan.Zero;
            running = false;
            callbacks?.OnComplete?.Invoke(this);
            // The callback may have started this timer again.
            return running;
        }
    }
}
