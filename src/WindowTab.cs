using UnityEngine;

/// <summary>
/// One tab page inside a window. Showing activates the tab's object, so a tab can start coroutines
/// right after base.Show().
/// </summary>
public class WindowTab : MonoBehaviour
{
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
