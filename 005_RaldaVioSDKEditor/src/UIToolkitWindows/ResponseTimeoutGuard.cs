/*
 * Wraps a completion callback so that whichever comes first, a call to the returned delegate or
 * the editor update loop reaching a fixed deadline, reaches the callback at most once, with a
 * local 408 error in the timeout case.
 */
using System;
using UnityEditor;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Editor.UIToolkitWindows;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    // Guards one-shot response callbacks against backend hangs.
    // If the response does not arrive before timeout, callback is invoked with a local timeout error.
    public class ResponseTimeoutGuard
    {
        private const double TIMEOUT_SECONDS = 90d;
        private const int TIMEOUT_STATUS_CODE = 408;

        public Action<ResponseObject> Wrap(Action<ResponseObject> onCompleted)
        {
            bool isCompleted = false;
            // Wrapping at 10 seconds of editor time gives a deadline of 100, so the first update
            // at or after 100 times out.
            double deadline = EditorApplication.timeSinceStartup + TIMEOUT_SECONDS;

            // Declared before assignment so the lambda and Complete refer to the same delegate
            // instance when unsubscribing.
            EditorApplication.CallbackFunction checkTimeout = null;
            checkTimeout = () =>
            {
                if (isCompleted) return;
                if (EditorApplication.timeSinceStartup < deadline) return;

                Complete(new ResponseObject(new ResponseError(
                    TIMEOUT_STATUS_CODE,
                    "Response Timeout",
                    "The API did not respond within 90 seconds.")));
            };

            void Complete(ResponseObject response)
            {
                // Drops a late response after a timeout, or a repeated call.
                if (isCompleted) return;
                isCompleted = true;

                EditorApplication.update -= checkTimeout;
                onCompleted?.Invoke(response);
            }

            EditorApplication.update += checkTimeout;

            return response => Complete(response);
        }
    }
}
