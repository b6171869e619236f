/*
 * Ties a toggle to one build-menu category: it registers itself with the build menu drawer on
 * Awake, mirrors the toggle state into the animator, and opens its category when switched on.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class BuildMenuCategoryTab : MonoBehaviour
{
    public Toggle ToggleComponent { get; private set; }
    public GlobalNames.Buildings.Category category;

    private Animator anim;

    void Awake()
    {
        Singleton<GUIController>.Instance.frames.buildMenuDrawer.RegisterTab(this);
        ToggleComponent = GetComponent<Toggle>();
        ToggleComponent.onValueChanged.AddListener(TogglePressed);
        anim = GetComponent<Animator>();
    }

    void OnEnable()
    {
        anim.SetBool("TOGGLED", ToggleComponent.isOn);
    }

    void TogglePressed(bool isToggled)
    {
        anim.SetBool("TOGGLED", isToggled);

        // Switching a tab off only updates the animator, and the buttonPressed broadcast fires
        // only when the drawer is already shown.
        if (isToggled) {
            Singleton<GUIController>.Instance.frames.buildMenuDrawer.OpenCategory(category);

            if (Singleton<GUIController>.Instance.frames.buildMenuDrawer.IsShown)
                Messenger.Broadcast("buttonPressed");
        }
    }

}
