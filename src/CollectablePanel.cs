/*
 * Reparents collectables under contentAnchor, keeping their local layout, and forces an immediate
 * canvas update.
 */
using UnityEngine;

public class CollectablePanel : FloatingElement
{
    public Transform contentAnchor;

    public void Add(Collectable collectable)
    {
        collectable.transform.SetParent(contentAnchor, false);
        Canvas.ForceUpdateCanvases();
    }

}
