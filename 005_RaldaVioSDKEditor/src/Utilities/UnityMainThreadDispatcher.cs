/*
 * Queues work from any thread and runs it from the editor update one item at a time. Update
 * dequeues an item only when _lock is clear, then sets it. Each item runs as an editor coroutine
 * that clears _lock when it ends, so the next item starts on a later update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Utilities
{
    public class UnityMainThreadDispatcher
    {
        /// <summary>
        /// This static queue is shared by all instances and is also the lock object for Update and
        /// both Enqueue overloads.
        /// </summary>
        private static readonly Queue<Action> _executionQueue = new Queue<Action>();
        
        private static UnityMainThreadDispatcher _instance;

        /// <summary>
        /// Set up by WindowGenerator's static constructor; made here on first use (and run on the editor's update)
        /// when that constructor has not run.
        /// </summary>
        public static UnityMainThreadDispatcher Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UnityMainThreadDispatcher();
                    UnityEditor.EditorApplication.update += _instance.Update;
                }
                return _instance;
            }
            set => _instance = value;
        }
        
        private bool _lock = false;

        public void Update()
        {
            lock(_executionQueue)
            {
                // At most one item is dequeued per update, and none while an earlier item is still
                // running.
                if (_executionQueue.Count > 0 && !_lock)
                {
                    _lock = true;
                    _executionQueue.Dequeue().Invoke();
                }
            }
        }

        public void Enqueue(IEnumerator action)
        {
            lock (_executionQueue)
            {
                _executionQueue.Enqueue(() =>
                {
                    EditorCoroutineHelper.Start(ReleaseWhenDone(action));
                });
            }
        }

        public void Enqueue(Action action)
        {
            // Plain actions are wrapped as coroutines so they are released the same way.
            Enqueue(ActionWrapper(action));
        }

        private IEnumerator ReleaseWhenDone(IEnumerator routine)
        {
            try
            {
                while (routine.MoveNext())
                    yield return routine.Current;
            }
            finally
            {
                // This runs whether the routine finishes or throws, so a failing routine still
                // lets the queue move on.
                _lock = false;
            }
        }

        IEnumerator ActionWrapper(Action a)
        {
            try
            {
                a.Invoke();
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so _lock is still cleared one step
                // later.
                Debug.LogException(e);
            }

            yield return null;
            _lock = false;
        }
    }
}
