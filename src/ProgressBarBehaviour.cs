/*
 * Draws a bar whose progress panel width is the current value's share of the background width.
 * Setting either value redraws it, and a coroutine can count from 0 to MaxValue over a given time.
 */
using System.Collections;
using System.Collections.Generic;
using CaltaTix.Legion;
using UnityEngine;

public class ProgressBarBehaviour : LegionBehaviour
{
    [SerializeField]
    private int _maxValue;
    [SerializeField]
    private int _currentValue;

    [SerializeField]
    private RectTransform _backGroundPanel;
    [SerializeField]
    private RectTransform _progressPanel;

    public int MaxValue
    {
        get { return _maxValue; }
        set
        {
            _maxValue = value;
            Refresh();
        }
    }

    public int CurrentValue
    {
        get { return _currentValue; }
        set
        {
            _currentValue = value;
            Refresh();
        }
    }

    public void Refresh()
    {
        // Example: CurrentValue 3, MaxValue 10 and a background 200 wide give a progress panel 60
        // wide; the height is kept.
        var v = (float) CurrentValue*_backGroundPanel.sizeDelta.x/(float) MaxValue;
        _progressPanel.sizeDelta = new Vector2(v, _progressPanel.sizeDelta.y);

    }

    void Start()
    {

    }

    void OnDestroy()
    {

    }

    public void StartAutoFillCoroutine(float secs)
    {
        StartCoroutine(AutoFillCoroutine(secs));
    }

    IEnumerator AutoFillCoroutine(float secs)
    {
        CurrentValue = 0;
        // Steps of one every secs/MaxValue seconds: 2 seconds over 10 steps gives 0.2-second
        // waits.
        float deltaTime = (secs/MaxValue);
        while (CurrentValue < MaxValue)
        {
            CurrentValue ++;
            yield return new WaitForSeconds(deltaTime);
        }
    }
}
