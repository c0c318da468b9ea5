// Stand-in for UnityEditor.Compilation.CompilationPipeline.compilationFinished: the host compiles nothing, so it
// is never raised.
using System;

namespace UnityEditor.Compilation
{
    public static partial class CompilationPipeline
    {
        public static event Action<object> compilationFinished;
    }
}
