/*
 * A named render-queue layer: material entries match it by index and receive its queue order.
 */
using UnityEngine;
[System.Serializable]
public class RenderQueueLayerEntry
{
    [SerializeField]
    public int layerIndex = -1;
    [SerializeField]
    public string layerName = "EMPTY";

    [SerializeField]
    public int renderQueueOrder;

    public RenderQueueLayerEntry(int index)
    {
        layerIndex = index;
    }
}
