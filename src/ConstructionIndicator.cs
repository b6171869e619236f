using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The tiles under a building being placed, moved or highlighted. The indicator sits on the
/// building's origin tile and covers dim_x by dim_z tiles; a tile is valid when it lies on the
/// grid and is not occupied.
/// </summary>
public class ConstructionIndicator : MonoBehaviour
{
    public Color validColor = new Color(0, 1, 0, 0.5f);
    public Color invalidColor = new Color(1, 0, 0, 0.5f);

    public bool allTilesAreValid = false;

    List<IndicatorTile> tiles = new List<IndicatorTile>();

    GridDimension dimension = new GridDimension(1, 1);
    GridDimension centerTile;

    /// <summary>
    /// Lays out one tile per grid cell of the footprint; tiles left over from a larger footprint
    /// are hidden.
    /// </summary>
    public void SetDimension(GridDimension dim)
    {
        dimension = dim;
        int count = dim.x * dim.z;

        while (tiles.Count < count)
        {
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.name = "IndicatorTile";
            go.transform.SetParent(transform, false);
            go.transform.localScale = new Vector3(0.95f, 0.05f, 0.95f);
            tiles.Add(go.AddComponent<IndicatorTile>());
        }

        for (int i = 0; i < tiles.Count; i++)
        {
            bool used = i < count;
            tiles[i].gameObject.SetActive(used);
            if (used)
            {
                // Tile (x, z) of the footprint; the indicator's origin is the corner of its first
                // tile, as for buildings.
                tiles[i].transform.localPosition = new Vector3(i % dim.x + 0.5f, 0.05f, i / dim.x + 0.5f);
            }
        }
    }

    public void SetCenterTile(GridDimension tile)
    {
        centerTile = tile;
        transform.position = tile.Position3D();
    }

    /// <summary>
    /// Colours each tile by whether the grid cell under it is free and sets allTilesAreValid.
    /// </summary>
    public void ValidateTiles()
    {
        allTilesAreValid = centerTile != null;
        if (centerTile == null)
            return;

        for (int i = 0; i < dimension.x * dimension.z; i++)
        {
            GridTile gridTile = GameMaster.Instance.Grid.GetTileForPos(centerTile.x + i % dimension.x, centerTile.z + i / dimension.x);
            bool valid = gridTile != null && !gridTile.occupied;
            tiles[i].Color = valid ? validColor : invalidColor;
            if (!valid)
            {
                allTilesAreValid = false;
            }
        }
    }

    /// <summary>
    /// Colours the whole footprint at once: the valid colour for a building, the invalid one for
    /// an obstacle.
    /// </summary>
    public void SetHighlightColor(bool valid)
    {
        for (int i = 0; i < dimension.x * dimension.z && i < tiles.Count; i++)
        {
            tiles[i].Color = valid ? validColor : invalidColor;
        }
    }
}
