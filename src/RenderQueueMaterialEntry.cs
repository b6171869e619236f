/*
 * Assigns one material to a render-queue layer through its layer index.
 */
using UnityEngine;

[System.Serializable]
public class RenderQueueMaterialEntry
{
    [SerializeField]
    public Material material;
    [SerializeField]
    public int layerIndex = -1;

    public void UpdateMaterial()
    {
    }
}
