/*
 * Grid index and coin-flip helpers.
 */
using UnityEngine;

public static class Helper
{

	/// <summary>
	/// Row-major index: x 3, z 2 and width 10 give 23.
	/// </summary>
	public static int GetArrayIndex(int x, int z, int xWidth)
	{
		return z*xWidth + x;
	}


	public static bool FlipCoin()
	{
		// UnityEngine.Random, so true about half the time.
		return Random.Range(0f,1f) < 0.5f;
	}

}
