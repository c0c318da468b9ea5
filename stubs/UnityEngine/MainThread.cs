// Stand-in for the engine's player loop: work posted from other threads runs on the host's next frame.
using System;
using System.Collections.Concurrent;

namespace UnityEngine
{
    public static class MainThread
    {
        static readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();

        public static void Post(Action action) => pending.Enqueue(action);

        /// <summary>Runs what was posted so far; the host calls it once a frame.</summary>
        public static int RunPending()
        {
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
