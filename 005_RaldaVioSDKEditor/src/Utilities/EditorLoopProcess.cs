/*
 * Runs a callback on every editor update until Stop is called or the timeout passes. On timeout,
 * the optional timeout callback runs once and the loop unsubscribes itself.
 */
using System;
using UnityEditor;

namespace RaldaVio.SDK.Editor.Utilities
{
    public class EditorLoopProcess
    {
        private readonly Action LoopedCall;

        private readonly Action TimeoutCall;

        private readonly double StartTime;

        private readonly double Timeout;
        
        private void Loop()
        {
            // Both values are seconds of editor uptime, so a loop started at 100.0 with a timeout
            // of 5 times out on the first update after 105.0.
            if (EditorApplication.timeSinceStartup - StartTime > Timeout)
            {
                TimeoutCall?.Invoke();
                Stop();
                return;
            }

            LoopedCall.Invoke();
        }

        public void Stop()
        {
            EditorApplication.update -= Loop;
        }

        public EditorLoopProcess(float timeout, Action loopedCall, Action timeoutCall = null)
        {
            LoopedCall = loopedCall;
            TimeoutCall = timeoutCall;
            Timeout = timeout;
            
            StartTime = EditorApplication.timeSinceStartup;
            
            EditorApplication.update += Loop;
        }
    }
}
