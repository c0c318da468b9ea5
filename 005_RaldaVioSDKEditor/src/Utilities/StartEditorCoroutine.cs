/*
 * Drives an IEnumerator from the editor update, advancing it one step per tick. Once MoveNext
 * returns false, it unsubscribes and IsFinished reports true.
 */
using System.Collections;
using UnityEditor;

namespace RaldaVio.SDK.Editor.Utilities
{
    public class StartEditorCoroutine
    {
        private readonly IEnumerator Coroutine;

        private bool _IsFinished;
        
        public bool IsFinished()
        {
            return _IsFinished;
        }

        public StartEditorCoroutine(IEnumerator coroutine)
        {
            Coroutine = coroutine;
            EditorApplication.update += MoveNext;
        }

        private void MoveNext()
        {
            // Yielded values are ignored, so each step only waits for the next tick.
            if (Coroutine.MoveNext())
            {
                return;
            }

            EditorApplication.update -= MoveNext;
            _IsFinished = true;
        }
    }
}
