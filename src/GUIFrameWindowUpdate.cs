/*
 * Update window whose Localize override does nothing and skips base localisation.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUIFrameWindowUpdate : GUIFrameWindow
{
	public override void Localize()
	{

	}
}
