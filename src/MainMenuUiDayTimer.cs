/*
 * Counts a day-long timer down once per second and saves each new value to ObscuredPrefs, so the
 * countdown resumes from the stored value on the next start. When it reaches zero it restarts at
 * 86400 seconds.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class MainMenuUiDayTimer : MonoBehaviour
{
    public const string PLAYER_TIMER_DESC = "PlayerDayTimerValue";

    int _time;
    int Time
    {
        get
        {
            return _time;
        }
        set
        {
            // Every assignment saves, so each tick writes the stored value.
            _time = value;
            Save();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Without a saved key, _time stays 0. The first tick then goes to -1 and is reset to a
        // full day.
        if (ObscuredPrefs.HasKey(PLAYER_TIMER_DESC))
        {
            Time = ObscuredPrefs.GetInt(PLAYER_TIMER_DESC);
        }

        StartCoroutine(Timer());
    }

    void Save()
    {
        ObscuredPrefs.SetInt(PLAYER_TIMER_DESC, Time);
    }

    IEnumerator Timer()
    {
        // Loop timer for day players
        while (true)
        {
            yield return new WaitForSeconds(1);
            Time--;

            if (Time <= 0)
            {
                // New day!
                Time = 60 * 60 * 24;
            }
        }
    }

    public int GetTimer()
    {
        return Time;
    }
}
