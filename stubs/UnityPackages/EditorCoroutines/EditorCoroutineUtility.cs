// Stand-in for Unity's Editor Coroutines package: an ownerless coroutine advances once per editor frame
// (EditorApplication.update); a nested IEnumerator runs to its end first.
using System.Collections;
using System.Collections.Generic;
using UnityEditor;

namespace Unity.EditorCoroutines.Editor
{
    public class EditorCoroutine
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

        internal EditorCoroutine(IEnumerator routine)
        {
            stack.Push(routine);
            EditorApplication.update += Step;
        }

        void Step()
        {
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                return;
            }
            EditorApplication.update -= Step;
        }
    }

    public static class EditorCoroutineUtility
    {
        public static EditorCoroutine StartCoroutineOwnerless(IEnumerator routine) => new EditorCoroutine(routine);
    }
}
