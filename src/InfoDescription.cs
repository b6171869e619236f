/*
 * Shows a description frame next to a target element, offset by a canvas-scaled amount, then
 * pushes it back inside the screen. Show positions the frame before running the base show. It
 * first forces a canvas update so the target's position and the frame's size are current.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoDescription : GUIFrame {
	public Vector2 DisplayOffset = new Vector2(-20, 20);

	public InfoDescription() { }

	public virtual void Show(RectTransform target) {
		Canvas.ForceUpdateCanvases();
		SetPosition(target);
		base.Show();
	}

	private void SetPosition(RectTransform target) {
		float scale = Singleton<GUIController>.Instance.Canvas.scaleFactor;
		// The offset is in canvas units; the default (-20, 20) at scale 2 becomes (-40, 40) screen
		// pixels.
		Vector2 displayOffset = DisplayOffset*scale; // adapt offset to canvas scale
		RectTransform descriptionTransform = (RectTransform)CanvasGroup.transform;
		descriptionTransform.position = new Vector2(
			target.transform.position.x + displayOffset.x,
			target.transform.position.y + displayOffset.y);
		
		CheckScreenBounds();
	}
	
	private void CheckScreenBounds() {
		RectTransform descriptionTransform = (RectTransform)CanvasGroup.transform;
		float scale = Singleton<GUIController>.Instance.Canvas.scaleFactor;
		
		float extraMargin = 20;
		// Half the scaled size plus a 20 pixel margin, since the checks treat position as the
		// rect's middle; e.g. width 200 at scale 1.5 gives 170.
		float descWidth = descriptionTransform.rect.width*scale/2 + extraMargin;
		float descHeight = descriptionTransform.rect.height*scale/2 + extraMargin;
		
		// check screen bounds in right boundary
		if (descriptionTransform.position.x + (descWidth) > Screen.width) {
			// Right and left are exclusive, so a frame wider than the screen is only pulled in
			// from the right; top and bottom work the same way.
			descriptionTransform.position = new Vector2(
				Screen.width - descWidth, 
				descriptionTransform.position.y);
		}
		// left bounds
		else if(descriptionTransform.position.x < descWidth) {
			descriptionTransform.position = new Vector2(descWidth, descriptionTransform.position.y);
		}

		// upper bounds
		if((descriptionTransform.position.y + descHeight) > Screen.height) {
			descriptionTransform.position = new Vector2(
				descriptionTransform.position.x,
				Screen.height - descHeight);
		}
		// lower bounds
		else if (descriptionTransform.position.y < descHeight) {
			descriptionTransform.position = new Vector2(descriptionTransform.position.x, descHeight);
		}
	}
}
