/*
 * Builds quest bar entries by cloning a template item into a scroll view, and keeps the live
 * entries in a list for lookup and removal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIFrameQuestBar : GUIFrame {
    public GameObject defaultItem;
    public Transform scrollViewContents;

    List<QuestBarItem> questBarItems = new List<QuestBarItem>();

    public QuestBarItem CreateQuestBarItem(QuestControllerStandard quest) {
        // The template is active while it is cloned so the clone's Awake runs before Setup; it is
        // switched off again at the end.
        defaultItem.SetActive(true);
        GameObject newItem = Instantiate(defaultItem);

        newItem.transform.SetParent(scrollViewContents.transform, false);
        newItem.SetActive(true);

        QuestBarItem item = newItem.GetComponent<QuestBarItem>();
        item.Setup(quest);

        questBarItems.Add(item);
        item.ButtonComponent.interactable = true;

        defaultItem.SetActive(false);
        return item;
    }

    public void RemoveQuestBarItem(QuestBarItem item) {
        // Unknown or already removed items are ignored, so Disappear runs at most once per item.
        if (questBarItems.Contains(item)) {
            questBarItems.Remove(item);
            item.Disappear();
        }
    }

    public QuestBarItem GetQuestBarItem(int index) {
        return questBarItems[index];
    }
}
