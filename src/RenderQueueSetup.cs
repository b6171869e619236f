/*
 * Stores render-queue assignments as an asset. Material entries point at layers by layerIndex, and
 * each layer carries the render queue value. Sort orders the entries by layer index and then by
 * material name. GetRenderQueueForEntry resolves an entry's queue through its layer.
 * RefreshLayerStrings caches the layer names as an array.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RenderQueueSetup : ScriptableObject
{
    [SerializeField, HideInInspector]
    public List<RenderQueueMaterialEntry> allEntries = new List<RenderQueueMaterialEntry>();

    [SerializeField, HideInInspector]
    public List<RenderQueueLayerEntry> allLayers = new List<RenderQueueLayerEntry>();
    [SerializeField, HideInInspector]
    public string[] allLayerStrings;

    /// <summary>
    /// Entries with equal layer index are ordered by material name, and entries without a material
    /// follow those with one; (2,null), (1,"b"), (1,"a") become (1,"a"), (1,"b"), (2,null).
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
    /// Rebuilds the layer names in list order, which is not guaranteed to follow the layer index
    /// order.
    /// </summary>
    public void RefreshLayerStrings()
    {
        List<string> layers = new List<string>();

        Debug.Log("Refresh for " + allLayers.Count);

        foreach (var entry in allLayers)
        {
            layers.Add(entry.layerName);
        }

        allLayerStrings = layers.ToArray();
    }

    public int GetRenderQueueForEntry(RenderQueueMaterialEntry entry)
    {
        // Uses the first layer with a matching index. It returns -1 when none matches, e.g. for an
        // entry still at its default -1 when no layer has index -1.
        RenderQueueLayerEntry layer = allLayers.Find(l => l.layerIndex == entry.layerIndex);
        if (layer != null)
        {
            return layer.renderQueueOrder;
        }
        return -1;
    }
}
