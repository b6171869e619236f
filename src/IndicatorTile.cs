/*
 * Colours one tile of the placement indicator: Color.clear hides the tile, and any other colour
 * shows it tinted.
 */
using UnityEngine;

[System.Serializable]
public class IndicatorTile : MonoBehaviour
{
    MeshRenderer meshRenderer;

    Color m_color;
    public Color Color
    {
        get
        {
            return m_color;
        }

        set
        {
            m_color = value;

			if (meshRenderer == null)
			{
				// Found on the first set and reused after that.
				meshRenderer = GetComponentInChildren<MeshRenderer>();
			}

            if (m_color == Color.clear)
            {
                meshRenderer.enabled = false;
            }
            else
            {
                meshRenderer.enabled = true;
                // Unity's material property gives this renderer its own material copy, so other
                // tiles keep their colour.
                meshRenderer.material.color = m_color;
            }
        }
    }
}
