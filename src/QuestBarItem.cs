/*
 * One quest entry in the quest bar. Setup fills its icons from the quest and links the quest back
 * to it. Disappear disables the button, plays the hide animation and then destroys the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class QuestBarItem : MonoBehaviour {
    public Image questBackgroundIcon;
    public Image questForegroundIcon;
    public NotificationIconController notificationIcon;

    public Button ButtonComponent { get; private set; }

    QuestControllerStandard quest;

    Animator animator;

    void Awake() {
        animator = GetComponent<Animator>();
        ButtonComponent = GetComponent<Button>();
    }

    public void Setup(QuestControllerStandard quest) {
        Sprite backgroundImg = quest.GetQuestBackgroundIcon();
        // A null background sprite keeps the prefab's default image.
        if (backgroundImg != null) {
            questBackgroundIcon.sprite = backgroundImg;
        }

        Sprite foregroundIcon = null;
        // A foreground icon is asked for only when the quest has exactly one target requirement;
        // otherwise the icon image is hidden.
        if (quest.TotalTargetRequirements.Count == 1) {
            foregroundIcon = quest.GetQuestForegroundIcon(false);
        }

        if (foregroundIcon != null) {
            questForegroundIcon.sprite = foregroundIcon;
            questForegroundIcon.enabled = true;
        }else{
            questForegroundIcon.enabled = false;
        }

        this.quest = quest;
        this.quest.questBarItem = this;
        if (animator != null) {
            animator.SetBool("SHOW", true);
        }else{
            Debug.LogError("Animator of " + gameObject.name + " is null or uninitialized");
        }
    }

    public void DisplayQuestInfo() {
        quest.Show();
    }

    public void Disappear() {
        this.ButtonComponent.interactable = false;
        StartCoroutine(DisappearCo());
    }

    IEnumerator DisappearCo() {
        if (animator != null){
            animator.SetBool("SHOW", false);

            // One frame lets the animator react to SHOW being false before the state's length is
            // read; the extra 0.1 s is a margin, e.g. a 0.5 s clip waits 0.6 s.
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length + 0.1f);
        }

        // Without an animator the object is destroyed at once.
        Destroy(this.gameObject);
    }
}
