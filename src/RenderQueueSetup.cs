using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RenderQueueSetup : ScriptableObject
{
    [SerializeField, HideInInspector]
    public List<RenderQueueMaterialEntry> allEntries = new List<RenderQueueMaterialEntry>();

    [SerializeField, HideInInspector]
    public Dictionary<int, RenderQueueLayerEntry> allLayers = new Dictionary<int, RenderQueueLayerEntry>();
    [SerializeField, HideInInspector]
    public string[] allLayerStrings;

    /// <summary>
    /// Orders entries by layerIndex, then by material name. Entries without a material sort after
    /// those with one in the same layer.
    /// </summary>
    public void Sort()
    {
        allEntries.Sort(delegate (RenderQueueMaterialEntry a, RenderQueueMaterialEntry b)
        {
            int result;
            result = a.layerIndex.CompareTo(b.layerIndex);
            if (result != 0)
            {
                return result;
            }
            if (a.material != null && b.material != null)
            {
                return a.material.name.CompareTo(b.material.name);
            }
            else if (a.material == null && b.material != null)
            {
                return 1;
            }
            else if (b.material == null && a.material != null)
            {
                return -1;
            }

            return 0;
        });
    }

    /// <summary>
    /// Rebuilds the layer names in dictionary enumeration order, which is not guaranteed to follow
    /// the layer index order.
    /// </summary>
    public void RefreshLayerStrings()
    {
        List<string> layers = new List<string>();

        Debug.Log("Refresh for " + allLayers.Count);

        foreach (var entry in allLayers)
        {
            layers.Add(entry.Value.layerName);
        }

        allLayerStrings = layers.ToArray();
    }

    /// <summary>
    /// Returns -1 when the entry's layer is unknown.
    /// </summary>
    public int GetRenderQueueForEntry(RenderQueueMaterialEntry entry)
    {
        if (allLayers.ContainsKey(entry.layerIndex))
        {
            return allLayers[entry.layerIndex].renderQueueOrder;
        }
        return -1;
    }
}
