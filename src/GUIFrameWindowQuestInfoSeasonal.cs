/*
 * Base for seasonal quest windows. Show turns the quest's ending_at into seconds remaining and
 * ticks that down on screen once per second. Hide broadcasts "buildingClosed" and stops every
 * coroutine on the component, including any a subclass started.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GUIFrameWindowQuestInfoSeasonal : GUIFrameWindowQuestInfo
{
    private const uint SECONDS_PER_DAY = 86400;
    public Text timeLeft;
    private int m_RemainingTime;

    public override void Awake()
    {
        sendOpenCloseMessages = false;
		base.Awake();
    }

    public override void Show(QuestController quest)
    {
        m_RemainingTime = TimeHelper.GetDurationToEndTime(quest.ServerData.ending_at);
        timeLeft.text = TimeHelper.GetFormattedTimeString(m_RemainingTime);
        StartCoroutine(CountDownTimer());
		base.Show(quest);
    }

    public override void Hide()
    {
		Messenger.Broadcast("buildingClosed");
        StopAllCoroutines();
        base.Hide();
    }

    private IEnumerator CountDownTimer()
    {
        while (m_RemainingTime > 0)
        {
            // The value is decremented before the first wait, so the shown time drops by one right
            // after Show; the loop ends at zero.
            m_RemainingTime--;
            timeLeft.text = TimeHelper.GetFormattedTimeString(m_RemainingTime);
            yield return new WaitForSeconds(1);
        }
    }
}
