/*
 * Maps the JSON "api_version" object to a string-to-string dictionary through Newtonsoft.Json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class ApiVersionData {

    [JsonProperty("api_version")]
    public Dictionary<string, string> apiVersion;
}
