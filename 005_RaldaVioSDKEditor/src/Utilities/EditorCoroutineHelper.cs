/*
 * Drives an IEnumerator from the editor update loop: Start subscribes Update, which calls MoveNext
 * once per tick and unsubscribes itself once the routine ends.
 */
using System.Collections;
using UnityEditor;

namespace RaldaVio.SDK.Editor.Utilities
{
    public class EditorCoroutineHelper
    {
        private readonly IEnumerator _routine;

        private EditorCoroutineHelper(IEnumerator routine) => _routine = routine;

        public static EditorCoroutineHelper Start(IEnumerator routine)
        {
            var handle = new EditorCoroutineHelper(routine);
            handle.Start();
            return handle;
        }

        private void Start() => EditorApplication.update += Update;

        public void Stop() => EditorApplication.update -= Update;

        private void Update()
        {
            // Current is never read, so each yield only waits one editor tick.
            if (!_routine.MoveNext())
                Stop();
        }
    }
}
