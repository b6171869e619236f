/*
 * Lists achievements in a pooled scroll view. Awake builds a pool of copies of dummyEntry under
 * contentPanel, with a modifier that hands each item its AchievementData. Every Show scrolls to
 * the top and asks the server for the list. The pool is filled only when the response arrives.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class GUIFrameWindowAchievements : GUIFrameWindow
{
    public AchievementsEntry dummyEntry;
    public Transform contentPanel;
    public ScrollRect scrollRect;

    ItemPool<AchievementsEntry, AchievementData> pool;

    public override void Awake()
    {
        base.Awake();

        pool = new ItemPool<AchievementsEntry, AchievementData>(dummyEntry, contentPanel, 5);
        // Nine rows are created up front and hidden until data comes in.
        pool.PreFill(9);

        pool.ItemModifiers += Modifier;

        pool.HideAll();
    }

    void Modifier(AchievementsEntry poolItem, AchievementData serverData)
    {
        poolItem.SetData(serverData);
    }

    public override void Show()
    {
        // A vertical normalized position of 1 is the top of the list.
        scrollRect.verticalNormalizedPosition = 1;

        RequestAchievements();

        base.Show();
    }

    void RequestAchievements()
    {
        ServerRequest<List<AchievementData>> req = new ServerRequest<List<AchievementData>>("gamestate/achievements");
        req.subkey = "achievement_list";
        req.positiveAction = (List<AchievementData> achievements) => {
            pool.FillPool(achievements);
        };
        req.Send();
    }
}
