/*
 * On start, if the screen is wider than MaxWidthHeightRatio allows, shrinks each listed rect's
 * width in proportion to the allowed width; other screens are left untouched.
 */
using UnityEngine;

public class CanvasSafeAreaScaler : MonoBehaviour
{
    public RectTransform[] ToBeScaled;
    public Vector2 MaxWidthHeightRatio;

    void Start ()
    {
        float width = Screen.width;
        float height = Screen.height;

        float screenRatio = width / height;
        float desiredRatio = MaxWidthHeightRatio.x / MaxWidthHeightRatio.y;

        if(screenRatio > desiredRatio)
        {
            foreach(RectTransform t in ToBeScaled)
            {
                float normalizedWidth = t.rect.width / Screen.width;
                // Example: a 16:9 ratio on a 2436x1125 screen gives 1125 / 9 * 16 = 2000, so a
                // rect 1218 wide (half the screen) becomes 1000.
                float newWidth = Screen.height / MaxWidthHeightRatio.y * MaxWidthHeightRatio.x;
                float finalWidth = newWidth * normalizedWidth;
                t.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, finalWidth);
            }
        }
    }
}
