/// <summary>
/// Lists the three tutorial arrow kinds: one tap and two swipe variants.
/// </summary>
public enum TutorialArrowType
{
    TAP,
    SWIPE_PRODUCTION,
    SWIPE_PLACE_BUILDING
}
