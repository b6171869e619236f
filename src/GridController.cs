/*
 * Keeps the map as a flat array of tiles addressed by signed coordinates centred on the origin,
 * built once from a per-row table of extension values. On each axis, coordinates run from minus
 * half to half minus one; Get1DIndex bounds-checks them and GetTrusted1DIndex does not. Other code
 * uses this class to turn world points into tiles, mark building footprints occupied or free, and
 * find a random free tile with extension 0 for flowers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class GridController : MonoBehaviour
{
    public bool debugDrawGrid = false;

    /// <summary>
    /// Set by Init and zero until then.
    /// </summary>
    int tileCountX;
    int tileCountZ;

    int tileCountXHalf;
    int tileCountZHalf;

    public GridTile[] tiles;

    public void Init(Dictionary<int, Dictionary<int, int>> grid_extensions)
    {
        // Width comes from the row keyed 0 and depth from the number of rows. Rows are read keyed
        // by z and each row's cells keyed by x, both starting at minus half.
        tileCountX = grid_extensions[0].Count;
        tileCountZ = grid_extensions.Count();

        // Integer halves: 8 columns give a half of 4, so x runs from -4 to 3.
        tileCountXHalf = tileCountX / 2;
        tileCountZHalf = tileCountZ / 2;

        tiles = new GridTile[tileCountX * tileCountZ];
        for (int z = -tileCountZHalf; z < tileCountZHalf; z++)
        {
            for (int x = -tileCountXHalf; x < tileCountXHalf; x++)
            {
                int? tileValue = grid_extensions[z][x];
                if (tileValue != null)
                {
                    tiles[GetTrusted1DIndex(x, z)] = new GridTile(tileValue);
                }
            }
        }

        CachedSingleton<CameraController>.Instance.halfGridDimension = GetHalfDimension();
    }

    private void Awake()
    {
        if (GameMaster.Instance != null)
        {
            GameMaster.Instance.Grid = this;
        }
    }

    private int Get1DIndex(int x, int z)
    {
        // Outside the grid this gives -1, which GetTileForPos turns into null.
        if (x >= -tileCountXHalf && x < tileCountXHalf && z >= -tileCountZHalf && z < tileCountZHalf)
        {
            return GetTrusted1DIndex(x, z);
        }

        return -1;
    }

    private int GetTrusted1DIndex(int x, int z)
    {
        // Shifts signed coordinates to zero-based ones, so x -4 becomes 0 when the half is 4.
        // GetDimensionsForTile undoes this with modulo and division by tileCountX.
        return Helper.GetArrayIndex(x + tileCountXHalf, z + tileCountZHalf, tileCountX);
    }

    public GridDimension GetRandomWalkableTile()
    {
        List<GridTile> options = new List<GridTile>();
        foreach (var tile in tiles)
        {
            // Walkable means the tile exists, has extension 0 and is not covered by a building;
            // null comes back when no tile qualifies.
            if (tile != null &&
                tile.extension == 0 &&
                !tile.occupied)
            {
                options.Add(tile);
            }
        }

        if (options.Count > 0)
        {
            var randomTile = options[UnityEngine.Random.Range(0, options.Count)];
            return GetDimensionsForTile(randomTile);
        }

        return null;
    }

    public GridDimension GetDimensionForVec(Vector3 vec)
    {
        // Adding 0.5 and then flooring rounds to the nearest whole tile, with halves going up: 2.4
        // gives 2, 2.5 gives 3 and -0.5 gives 0.
        return new GridDimension(Mathf.FloorToInt(vec.x + 0.5f), Mathf.FloorToInt(vec.z + 0.5f));
    }

    public GridTile GetTileForVec(Vector3 pos)
    {
        int x = Mathf.FloorToInt(pos.x + 0.5f);
        int z = Mathf.FloorToInt(pos.z + 0.5f);

        return GetTileForPos(x, z);
    }

    public GridTile GetTileForDim(GridDimension dim)
    {
        return GetTileForPos(dim.x, dim.z);
    }

    private GridDimension GetDimensionsForTile(GridTile tile)
    {
        // Finds the slot by reference, scanning the whole array; each tile is its own object, so
        // the match is unique.
        var index = System.Array.LastIndexOf(tiles, tile);

        var x = (index % tileCountX) - tileCountXHalf;
        var z = (index / tileCountX) - tileCountZHalf;

        return new GridDimension(x, z);
    }

    public GridTile GetTileForPos(int x, int z)
    {
        int index = Get1DIndex(x, z);

        if (index >= 0)
        {
            // May still be null for a hole in the map.
            return tiles[index];
        }

        return null;
    }

    public GridTile GetTileAtTouchPosition(UnityEngine.Vector3 position)
    {
        // Ground plane at the grid object's height, unlike ConstructionManager, which uses height
        // 0; the position is in screen pixels.
        var plane = new Plane(Vector3.up, transform.position);

        var ray = Camera.main.ScreenPointToRay(position);

        float distance = float.MaxValue;

        if (plane.Raycast(ray, out distance))
        {
            var hitPoint = ray.GetPoint(distance);

            return GetTileForVec(hitPoint);
        }

        else
        {
            Debug.LogError("NO HIT");
        }

        return null;
	}

	public UnityEngine.Vector3 GetDimension()
	{
		return new UnityEngine.Vector3(tileCountX, 0, tileCountZ);
	}

	public UnityEngine.Vector3 GetHalfDimension()
	{
		return new UnityEngine.Vector3(tileCountXHalf, 0, tileCountZHalf);
	}

	public void SetGridOccupied(BuildingController buildingController, bool flag)
    {
        SetGridOccupied(buildingController.ServerData.grid_pos_x, buildingController.ServerData.grid_pos_z, buildingController.BalancingData.dim_x, buildingController.BalancingData.dim_z, flag);
    }

    public void SetGridOccupied(int posX, int posZ, int dimX, int dimZ, bool flag)
    {
        // The footprint grows from the building's grid position in the positive direction.
        // Position (1, 2) with size 2 by 3 covers x 1 to 2 and z 2 to 4, six tiles.
        for (int x = posX; x < posX + dimX; x++)
        {
            for (int z = posZ; z < posZ + dimZ; z++)
            {
                // There is no bounds check here, so the footprint has to lie inside the grid.
                var tile = tiles[GetTrusted1DIndex(x, z)];
                if (tile != null)
                {
                    tile.occupied = flag;
                }
                else
                {
                    Debug.LogError("Tile is null at x " + x + " z " + z + ", this should not happen, if this happens on start there may be offgrid placed buildings");
                }
            }
        }
	}

	public void TappedOnEmptyCell(Vector3 position)
	{
	}

	void OnDrawGizmos()
    {
        if (debugDrawGrid)
        {
            DrawGrid();
        }
    }

    void DrawGrid()
    {
        for (int z = -tileCountZHalf; z < tileCountZHalf; z++)
        {
            for (int x = -tileCountXHalf; x < tileCountXHalf; x++)
            {
                var tile = tiles[Get1DIndex(x, z)];

                if (tile != null && tile.extension != null)
                {
                    int value = (int)tile.extension;

                    // Hue is the extension divided by 10, so 0 draws red and 5 cyan. Occupied
                    // tiles are drawn solid and free ones as wire frames.
                    Color fillColour = Color.HSVToRGB(value / 10f, 1, 1);
                    Gizmos.color = fillColour;
                    if (tile.occupied)
                    {
                        Gizmos.DrawCube(new Vector3(x, 0, z), new Vector3(1, 0.01f, 1));
                    }
                    else
                    {
                        Gizmos.DrawWireCube(new Vector3(x, 0, z), new Vector3(1, 0.01f, 1));
                    }
                }
            }
        }
    }
}

public class GridTile
{
    public bool occupied = false;

    /// <summary>
    /// Overwritten by the constructor; 0 marks a walkable tile for GetRandomWalkableTile.
    /// </summary>
    public int? extension = -1;

    public GridTile(int? extension)
    {
        this.extension = extension;
    }
}
