/*
 * Calls every handler subscribed to an Action of zero to four arguments, one at a time, so a
 * handler that throws is logged and the remaining handlers still run. Each overload walks the
 * delegate's invocation list and wraps each call in its own try block. Failures are reported
 * through the exception Log extension, using the caller member, file and line captured where
 * SafeInvoke was called. An outer try catches and logs anything thrown outside a single handler's
 * call.
 */
using System;
using System.Runtime.CompilerServices;

namespace RaldaVio.Helpers
{
    public static class ActionHelper
    {
        /// <summary>
        /// The compiler fills in the caller attributes at the call site, so logs name the code that
        /// raised the event rather than this helper; callers normally leave them out.
        /// </summary>
        public static void SafeInvoke(this Action action, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                // A null Action means there are no subscribers, so nothing runs and nothing is
                // logged.
                if(action == null) return;

                // GetInvocationList returns a snapshot array, so handlers added or removed during
                // the loop do not change which ones run this time; they run in subscription order
                // on the calling thread.
                foreach (var @delegate in action.GetInvocationList())
                {
                    if (@delegate == null) continue;
                    // Each handler has its own try: with handlers A, B and C where B throws, A and
                    // C still run and one failure is logged for B.
                    try
                    {
                        (@delegate as Action)?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        if (ex == null) continue;
                        // Logged in short form (message plus inner message) and not encrypted,
                        // before the next handler runs.
                        ex.Log($"Failed action safe invoke", true, false, caller, file, sourceLineNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex == null) return;
                ex.Log($"Failed actions safe invoke", true, false, caller, file, sourceLineNumber);
            }
        }
        
        /// <summary>
        /// Same per-handler isolation as the parameterless overload; every handler receives the
        /// same arg0, so if one handler changes a mutable argument, the next one sees the change.
        /// </summary>
        public static void SafeInvoke<T>(this Action<T> action, T arg0, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if(action == null) return;

                foreach (var @delegate in action.GetInvocationList())
                {
                    if (@delegate == null) continue;
                    try
                    {
                        (@delegate as Action<T>)?.Invoke(arg0);
                    }
                    catch (Exception ex)
                    {
                        if (ex == null) continue;
                        ex.Log($"Failed action<{typeof(T)}> safe invoke", true, false, caller, file, sourceLineNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex == null) return;
                ex.Log($"Failed actions<{typeof(T)}>  safe invoke", true, false, caller, file, sourceLineNumber);   
            }
        }
        
        public static void SafeInvoke<T, T1>(this Action<T, T1> action, T arg0, T1 arg1, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if(action == null) return;

                foreach (var @delegate in action.GetInvocationList())
                {
                    if (@delegate == null) continue;
                    try
                    {
                        (@delegate as Action<T, T1>)?.Invoke(arg0, arg1);
                    }
                    catch (Exception ex)
                    {
                        if (ex == null) continue;
                        // The type names come from typeof on the generic parameters, so for int
                        // and string the text reads Failed action<System.Int32, System.String>
                        // safe invoke.
                        ex.Log($"Failed action<{typeof(T)}, {typeof(T1)}> safe invoke", true, false, caller, file, sourceLineNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex == null) return;
                ex.Log($"Failed actions<{typeof(T)}, {typeof(T1)}>  safe invoke", true, false, caller, file, sourceLineNumber);   
            }
        }
        
        public static void SafeInvoke<T, T1, T2>(this Action<T, T1, T2> action, T arg0, T1 arg1, T2 arg2, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if(action == null) return;

                foreach (var @delegate in action.GetInvocationList())
                {
                    if (@delegate == null) continue;
                    try
                    {
                        (@delegate as Action<T, T1, T2>)?.Invoke(arg0, arg1, arg2);
                    }
                    catch (Exception ex)
                    {
                        if (ex == null) continue;
                        ex.Log($"Failed action<{typeof(T)}, {typeof(T1)}, {typeof(T2)}> safe invoke", true, false, caller, file, sourceLineNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex == null) return;
                ex.Log($"Failed actions<{typeof(T)}, {typeof(T1)}, {typeof(T2)}>  safe invoke", true, false, caller, file, sourceLineNumber);   
            }
        }
        
        public static void SafeInvoke<T, T1, T2, T3>(this Action<T, T1, T2, T3> action, T arg0, T1 arg1, T2 arg2, T3 arg3, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if(action == null) return;

                foreach (var @delegate in action.GetInvocationList())
                {
                    if (@delegate == null) continue;
                    try
                    {
                        (@delegate as Action<T, T1, T2, T3>)?.Invoke(arg0, arg1, arg2, arg3);
                    }
                    catch (Exception ex)
                    {
                        if (ex == null) continue;
                        ex.Log($"Failed action<{typeof(T)}, {typeof(T1)}, {typeof(T2)}, {typeof(T3)}> safe invoke", true, false, caller, file, sourceLineNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex == null) return;
                ex.Log($"Failed actions<{typeof(T)}, {typeof(T1)}, {typeof(T2)}, {typeof(T3)}>  safe invoke", true, false, caller, file, sourceLineNumber);   
            }
        }
    }
}
