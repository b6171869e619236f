/*
 * Tracks the offset between the device clock and the server clock, and formats durations with
 * localised unit words. UpdateServerTime must run first for GetDurationToEndTime to measure
 * against server time. The formatters build strings piece by piece, drop zero parts and fall back
 * to a lone zero when nothing is left.
 */
using System;
using UnityEngine;

public static class TimeHelper
{
    public static TimeSpan serverClientTimeDiff;
    public static DateTime lastServerTime;

    public static void UpdateServerTime(string servertime) {
        lastServerTime = DateTime.Parse(servertime);
        // Positive when the device clock runs ahead: a server time of 12:00:00 against a device
        // time of 12:00:05 gives +5 seconds.
        serverClientTimeDiff = DateTime.UtcNow - lastServerTime;
    }

    #region TimeFormattingUtility

    public static TimeSpan FromSecondsToTimeSpan(int seconds) {
        return TimeSpan.FromSeconds(seconds);
    }

    public static string GetDaysHoursTimeString(int seconds) {
        return GetDaysHoursTimeString(TimeSpan.FromSeconds(seconds));
    }

    public static string GetDaysHoursTimeString(TimeSpan time) {
        // Minutes and seconds are dropped: 90000 seconds gives one day and one hour, each number
        // followed by a space, its localised word and another space; anything under an hour falls
        // back to 0 plus the short hours word.
        string timeString = (time.Days > 0 ? time.Days + " " + GameMaster.Instance.LocaManager.GetLocalisedString("global", "days") + " " : string.Empty)
            + (time.Hours > 0 ? time.Hours + " " + GameMaster.Instance.LocaManager.GetLocalisedString("global", "hours") + " " : string.Empty);

        if(string.IsNullOrEmpty(timeString)) {
            timeString = "0" + GameMaster.Instance.LocaManager.GetLocalisedString("global", "hours_short");
        }

        return timeString;
    }

    public static string GetHourMinuteTimeString(int seconds, bool includeSeconds = true) {
        return GetHourMinuteTimeString(TimeSpan.FromSeconds(seconds), includeSeconds);
    }

    public static string GetHourMinuteTimeString(TimeSpan time, bool includeSeconds = true) {
        // Only time.Hours is used, so whole days are left out here for GetFormattedTimeString to
        // prepend, and a zero hour still shows when days are present. Example: 3725 seconds gives
        // 1, 2 and 5 with the short hour, minute and second words.
        string timeString = ((time.Days > 0 || time.Hours > 0 ? time.Hours + GameMaster.Instance.LocaManager.GetLocalisedString("global", "hours_short") + " " : string.Empty)
                            + (time.Minutes > 0 ? time.Minutes + GameMaster.Instance.LocaManager.GetLocalisedString("global", "minutes_short") + " " : string.Empty));

        if(includeSeconds) {
            timeString += (time.Seconds > 0 ? time.Seconds + GameMaster.Instance.LocaManager.GetLocalisedString("global", "seconds_short") : string.Empty);
        }

        if(string.IsNullOrEmpty(timeString))
        {
            if(includeSeconds)
            {
                timeString = "0" + GameMaster.Instance.LocaManager.GetLocalisedString("global", "seconds_short");
            }
            else
            {
                timeString = "0" + GameMaster.Instance.LocaManager.GetLocalisedString("global", "minutes_short");
            }
            
        }

        return timeString;
    }

    public static string GetFormattedTimeString(int seconds) {
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        string s = 
                   (time.Days > 0 ? time.Days + GameMaster.Instance.LocaManager.GetLocalisedString("global", "days_short") + " " : string.Empty);
        // Seconds are shown only when the span is under one day: 86460 seconds gives 1 day, 0
        // hours and 1 minute.
        s += GetHourMinuteTimeString(time, time.Days == 0);
        return s;
    }

    public static string GetFormattedTimeString(TimeSpan time) {
        return GetFormattedTimeString((int)time.TotalSeconds);
    }

    public static string GetNearestHourMinuteTimeString(int seconds) {
        TimeSpan time = TimeSpan.FromSeconds(seconds);

        if ((int)time.TotalHours > 0) {
            // Whole units are raised by one: 5400 seconds gives 2 hours and 90 seconds gives 2
            // minutes, while 59 seconds stays 59 seconds.
            return ((int)time.TotalHours + 1) + GameMaster.Instance.LocaManager.GetLocalisedString("global", "hours_short");
        } else if (time.Minutes > 0) {
            return (time.Minutes + 1) + GameMaster.Instance.LocaManager.GetLocalisedString("global", "minutes_short");
        } else {
            return time.Seconds + GameMaster.Instance.LocaManager.GetLocalisedString("global", "seconds_short");
        }
    }

    public static int GetDurationToEndTime(string production_ending_at) {
        return GetDurationToEndTime(DateTimeOffset.Parse(production_ending_at).DateTime);
    }

    public static int GetDurationToEndTime(DateTime production_ending_at) {

        //Get normalized start time
        DateTime now_time = DateTime.UtcNow - serverClientTimeDiff;
        
        TimeSpan timeSpan = production_ending_at - now_time;
        // Takes the absolute span, truncated to whole seconds, and the sign is restored below: an
        // end 90.7 seconds ahead gives 90, and one 30.2 seconds past gives -30.
        int value = (int)timeSpan.Duration().TotalSeconds;

        if(production_ending_at < now_time) {
            value *= -1;
        }

        return value;
    }
    #endregion
}
