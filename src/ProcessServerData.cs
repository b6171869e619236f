/*
 * One production run in a building slot; the -1 and "UNDEFINED" defaults mark unset values.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class ProcessServerData
{
    public int id = -1;
    public int placed_object_id = -1;
    public int slot_id;
    public string asset_id = "UNDEFINED";
    public int amount = -1;
    public DateTime production_ending_at;
	public bool is_autocompleting;
}
