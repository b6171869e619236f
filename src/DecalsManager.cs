/*
 * Remembers each decal it hides so that ResetAllDecals can show them all again at once. It
 * registers in Awake without a null check, so the game master must already exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecalsManager : MonoBehaviour {

    List<DecalController> invisibleDecals = new List<DecalController>();

    private void Awake()
    {
        GameMaster.Instance.DecalsManager = this;
    }

    public void ResetAllDecals()
    {
        foreach (var decal in invisibleDecals)
        {
            decal.IsVisible = true;
        }
        invisibleDecals.Clear();
    }

    public void SetDecalInvisible(DecalController decal)
    {
        // Duplicates are ignored, so each decal appears in the list once.
        if (!invisibleDecals.Contains(decal))
        {
            decal.IsVisible = false;
            invisibleDecals.Add(decal);
        }
    }
}
