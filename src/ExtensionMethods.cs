/*
 * Small extensions: Horizontal returns a Vector3 with its y replaced, and Alpha returns a Color
 * with its alpha replaced.
 */
using UnityEngine;

public static class ExtensionMethods
{
    public static Vector3 Horizontal(this Vector3 v, float y = 0)
    {
        return new Vector3(v.x, y, v.z);
    }

    public static Random FlipCoin(this Random r)
    {
		return r;
    }

    public static Color Alpha(this Color c, float alpha)
    {
        return new Color(c.r, c.g, c.b, alpha);
    }
}
