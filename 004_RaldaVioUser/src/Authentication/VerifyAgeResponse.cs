/*
 * JsonProperty maps the JSON names "sessionId" and "url" onto the two properties.
 */
using Newtonsoft.Json;
using System;

namespace RaldaVio.User.Authentication
{
    [Serializable]
    public class VerifyAgeResponse
    {
        [JsonProperty("sessionId")]
        public string SessionId { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
