/*
 * Server record of one placed building: its grid position, upgrade level and construction state.
 */
using UnityEngine.Events;


[System.Serializable]
public class BuildingServerData
{
    public int id;
    public string asset_id;
    public int grid_pos_x;
    public int grid_pos_z;
    public int upgrade_level;
    public bool is_constructing = false;
}
