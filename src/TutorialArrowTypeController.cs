/*
 * Holds the per-variant offsets that TutorialArrowController reads when it positions the arrow on
 * a target.
 */
using UnityEngine;

public class TutorialArrowTypeController : MonoBehaviour {

    [Header("Relative offset from upper left target corner in width and height of target")]
    public Vector2 relativeOffset = Vector2.zero;

    [Header("Absolute offset in pixels")]
    public Vector2 absoluteOffset = Vector2.zero;
}
