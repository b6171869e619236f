using UnityEngine.Events;

// this class is the representation of a balancing json object which holds all asset definitions
public class BalancingAsset
{
    /// <summary>
    /// Two flags that control how an asset shows in and stays in the inventory.
    /// </summary>
    public bool visible_in_inventory = false;
    public bool stays_in_inventory = false;
}
