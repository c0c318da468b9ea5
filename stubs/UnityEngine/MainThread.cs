// Stand-in for the engine's player loop: work posted from other threads runs on the host's next frame. As Unity's
// synchronization context does, it makes an await begun on the main thread continue there on a later frame.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    public static class MainThread
    {
        static readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();

        public static void Post(Action action) => pending.Enqueue(action);

        sealed class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly Context context = new Context();

        /// <summary>Runs what was posted so far; the host calls it once a frame.</summary>
        public static int RunPending()
        {
            if (!(SynchronizationContext.Current is Context)) SynchronizationContext.SetSynchronizationContext(context);
            var count = 0;
            while (pending.TryDequeue(out var action))
            {
                count++;
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return count;
        }
    }
}
