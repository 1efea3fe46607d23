/*
 * Runs a callback once on a thread-pool task after a delay given in seconds, unless Cancel is
 * called first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RennoNo.lib
{
    internal class CrossPlatformTimer
    {
        public const int TimerResolutionMillis = 10;

        private Task mTask;
        private int mDelayMillis;
        private Action mCallback;
        private EventWaitHandle mWaitHandle = new ManualResetEvent(false);
        
        public CrossPlatformTimer(Action callback, double delaySeconds)
        {
            mCallback = callback;
            // The delay is truncated to whole milliseconds, so 1.5 s becomes 1500 ms and 0.0005 s
            // becomes 0.
            mDelayMillis = (int)(delaySeconds * 1000.0);
            mTask = Task.Run(new Action(TimerLoop));
        }

        private void TimerLoop()
        {
            // WaitOne returns true only when Cancel has signalled the event, so the callback runs
            // only on timeout.
            if (!mWaitHandle.WaitOne(mDelayMillis))
                mCallback.Invoke();
        }

        public void Cancel()
        {
            mWaitHandle.Set();
            mTask = null;
        }
    }
}
