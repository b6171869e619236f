using UnityEngine.Events;
using Newtonsoft.Json;

// kind of like a Action's BalancingRequirement this one stores the requirements needed to provide certain interactions
[System.Serializable]
public class BalancingRequirement
{	
    //might be 'a' for allowed GET actions | 'g' for generated goods | 'u' for used goods | 'ne' for not enough | 'pr' for production requirement costs
    [JsonProperty("r")]
    public string reference;

    //might be 'gt' bigger than | 'lt' smaller than | 'eq' same as | 'ne' not equal to
    [JsonProperty("o")]
    public string operant;

    // target amount (provided by the balancing server)
    [JsonProperty("a")]
    public int amount;

    /// <summary>
    /// Makes a new copy, so changing amount on the clone leaves the shared balancing data
    /// untouched.
    /// </summary>
    public BalancingRequirement Clone()
    {
        return new BalancingRequirement
        {
            reference = reference,
            operant = operant,
            amount = amount           
        };
    }
}
