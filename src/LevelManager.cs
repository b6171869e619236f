/*
 * Tracks the player's level from XP against per-level thresholds in balancing data, keyed by the
 * level number as a string. Init works out the starting level and subscribes to the XP
 * absolute-update event. Each new XP total then either moves the XP bar or, once it reaches the
 * current threshold, starts a coroutine. The coroutine raises the level, waits for the bar, shows
 * rewards, broadcasts, and checks XP again. SetLevel keeps the threshold and the level entry in
 * the inventory in step with the level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour
{

    private Dictionary<string, BalancingLevel> _levelingData;
    private int _curLvl;

    /// <summary>
    /// The current level's xp_sum, the total at which the next level-up fires. Past the last level
    /// it is -1 and no level-up happens.
    /// </summary>
    private int _xpSumOfNextLvl;
    public GUIXPPanel XPBar;
    private bool waitingForLvlUp;

    public int CurLvl
    {
        get
        {
            return _curLvl;
        }
        private set
        {
            SetLevel(value);
        }
    }

    public int XPSumOfNextLvl
    {
        get
        {
            return _xpSumOfNextLvl;

        }
        set
        {
            _xpSumOfNextLvl = value;
        }
    }



    public void Init(Dictionary<string, BalancingLevel> levelingData, int curXP)
    {
        _levelingData = levelingData;

        int curLvl = DetermineLevel(curXP);
        if (curLvl == -1)
        {
            // XP at or past the last xp_sum: the top level, past the last entry, as a level-up reaches it.
            curLvl = _levelingData.Count + 1;
        }
        SetLevel(curLvl);

        string key = GlobalNames.Messenger.inventoryAbsoluteUpdate + GlobalNames.Balancing.Reference.XP;
        Messenger.AddListener<string, int>(key, XPChanged);
    }

    public BalancingLevel GetLevelData(int level)
    {
        BalancingLevel balancingLevel;
        if (_levelingData.TryGetValue(level.ToString(), out balancingLevel))
        {
            return balancingLevel;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the first level whose xp_sum exceeds xp. With level 1 at 100 and level 2 at 250, 120
    /// XP gives 2. Keys are expected to run from "1" to the count, and a missing one is skipped.
    /// </summary>
    private int DetermineLevel(int xp, int startLvl = 1)
    {
        for (int i = startLvl; i <= _levelingData.Count; i++)
        {
            BalancingLevel balancingLevel;
            if (_levelingData.TryGetValue(i.ToString(), out balancingLevel))
            {

                if (balancingLevel.xp_sum > xp)
                    return i;
            }
        }
        return -1;
    }

    public void XPChanged(string key, int newValue)
    {
        // Changes that arrive while the bar animates are dropped. The re-check at the end of the
        // coroutine picks up the latest total instead.
        if (waitingForLvlUp)
        {
            return;
        }

        if (XPSumOfNextLvl != -1 && newValue >= XPSumOfNextLvl)
        {
            // Coroutines cannot start on an inactive object, so while inactive the threshold is
            // passed without a level-up until a later change.
            if (gameObject.activeSelf)
            {
                StartCoroutine(LevelUpAnimation());
            }
        }
        else if (XPBar != null)
        {
            XPBar.XPChanged(key, newValue);
        }
    }

    private IEnumerator LevelUpAnimation()
    {
        // The private setter goes through SetLevel, so the threshold moves up before the rewards
        // are shown.
        CurLvl++;

        if (XPBar != null)
        {
            waitingForLvlUp = true;
            yield return XPBar.XPBar.WaitForFillingAnimation();
            waitingForLvlUp = false;
        }
        Debug.Log("Leveled up to level " + CurLvl + "!");

        ExecuteLvlRewards(CurLvl);

        Messenger.Broadcast(GlobalNames.Messenger.Sound.levelUp);
        Messenger.Broadcast(GlobalNames.Balancing.Reference.Level, _curLvl, XPSumOfNextLvl);
        // Checking the current XP again means a gain that passes several thresholds levels up
        // again, one level per run.
        XPChanged(GlobalNames.Balancing.Reference.XP, GameMaster.Instance.Inventory[GlobalNames.Balancing.Reference.XP]);
    }

    private void ExecuteLvlRewards(int lvl)
    {
        string key = lvl.ToString();
        if (_levelingData.ContainsKey(key))
        {
            BalancingLevelEarn earn = _levelingData[key].earn;

            Singleton<GUIController>.Instance.frames.levelUpWindow.Show();
            Singleton<GUIController>.Instance.frames.levelUpWindow.SetRewards(earn,key);
        }
        else
        {
            Debug.LogWarning("No Rewards found for level " + lvl);
        }
    }

    private void SetLevel(int level)
    {
        _curLvl = level;

        if (_curLvl <= _levelingData.Count)
        {
            XPSumOfNextLvl = _levelingData[_curLvl.ToString()].xp_sum;
        }
        else
        {
            XPSumOfNextLvl = -1;
            Debug.LogWarning("Max XP level reached!");
        }
        if (XPBar != null)
        {
            XPBar.LevelChanged(_curLvl, XPSumOfNextLvl);
        }

        // Written through the inventory indexer, so the level is also broadcast on the lvl events.
        GameMaster.Instance.Inventory[GlobalNames.Balancing.Reference.Level] = _curLvl;
    }
}
