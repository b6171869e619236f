/*
 * Holds the JSON "localisation" object as text per category, then per entry key.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

public class LocaData
{
    [JsonProperty("localisation")]
    public Dictionary<string, Dictionary<string, string>> categories;
}
