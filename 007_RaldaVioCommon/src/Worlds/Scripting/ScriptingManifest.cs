/*
 * JSON shapes for a script safety report: an assembly name plus the API uses flagged in it. Both
 * report shapes share the base, so the assembly name maps the same way in each. The current shape
 * groups call records under each detector, with a count per call. The older shape keeps a single
 * call and body on each flagged entry and has no count. Newtonsoft maps the snake_case keys
 * through the JsonProperty attributes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RaldaVio.Common.Worlds.Scripting
{
    [Serializable]
    public class ScriptingManifestBase
    {
        [JsonProperty("assembly_name")]
        public string AssemblyName { get; set; }
    }

    [Serializable]
    public class ScriptingManifest : ScriptingManifestBase
    {
        [JsonProperty("flagged_apis")]
        public List<FlaggedApi> FlaggedApis { get; set; }
    }

    [Serializable]
    public class FlaggedApi
    {

        [JsonProperty("api_detector")]
        public string ApiDetector { get; set; }
        [JsonProperty("api_description")]
        public string ApiDescription { get; set; }
        /// <summary>
        /// Each detector lists its matched calls here, and each record counts how often that call
        /// was found.
        /// </summary>
        [JsonProperty("records")]
        public List<Record> Records { get; set; }
    }

    [Serializable]
    public class Record
    {
        [JsonProperty("api_call")]
        public string ApiCall { get; set; }
        [JsonProperty("escaped_api_body")]
        public string EscapedApiBody { get; set; }
        /// <summary>
        /// Stays 0 when the key is absent from the JSON, because a missing key leaves the Int32 at
        /// its default.
        /// </summary>
        [JsonProperty("detection_count")]
        public Int32 DetectionCount { get; set; }
    }

    [Serializable]
    public class ScriptingManifestOld : ScriptingManifestBase
    {
        [JsonProperty("flagged_apis")]
        public List<FlaggedApiOld> FlaggedApis { get; set; }
    }

    [Serializable]
    public class FlaggedApiOld
    {
        [JsonProperty("api_description")]
        public string ApiDescription { get; set; }
        [JsonProperty("api_call")]
        public string ApiCall { get; set; }
        [JsonProperty("escaped_api_body")]
        public string EscapedApiBody { get; set; }
        [JsonProperty("api_detector")]
        public string ApiDetector { get; set; }
    }

}
