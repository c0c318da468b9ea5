/*
 * Finds an assembly already loaded into the current AppDomain by exact, case-sensitive simple
 * name, returning the first match or logging an error and returning null.
 */
using System.Reflection;

namespace RaldaVio.Helpers
{
    public class AssemblyHelper
    {
        public static Assembly FindSystemAssemblyByName(string assemblyName)
        {
            foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == assemblyName)
                {
                    return assembly;
                }
            }
        
            DebugUtil.LogError($"Can't find system assembly with name: {assemblyName}");
            return null;
        }
    }
}
