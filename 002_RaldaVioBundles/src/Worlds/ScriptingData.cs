/*
 * Scripting settings of a world; Version is stored as text and converted to a VersionObject by an
 * explicit cast on each call.
 */
using RaldaVio.Common;
using System;

namespace RaldaVio.Bundles.Worlds
{
    [Serializable]
    public class ScriptingData
    {
        public bool ScriptingEnabled;
        public string AssemblyName;        
        public string Version;

        public VersionObject ScriptingToolVersion()
        {
            return (VersionObject)this.Version;
        }
    }
}
