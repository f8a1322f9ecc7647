/*
 * Animates a line of reward numbers. RewardUiLine forwards sets, adds and resets to its
 * RewardUiLineValue entries and ticks each one every frame, and each entry eases its shown number
 * toward its target.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;

public class RewardUiLine : MonoBehaviour
{
    [SerializeField]
    private List<RewardUiLineValue> _rewardValues;
    public RewardUiLineType _rewardUiLineType;

    public void ResetValues()
    {
        for (var i = 0; i < _rewardValues.Count; i++)
        {
            var v = _rewardValues[i];
            v.Reset();
        }
    }

    public void SetValues(int value1, int value2)
    {
        // The set and add methods index entries 0 and 1, so the serialized list needs at least two
        // entries.
        _rewardValues[0].Value = value1 ;
        _rewardValues[1].Value = value2 ;
    }
    public void AddValues(int value1, int value2)
    {
        _rewardValues[0].Value += value1;
        _rewardValues[1].Value += value2;
    }
    public void SetValue(int value, int index = 0)
    {
        _rewardValues[index].Value = value;
    }

    void Update()
    {
        for (var i = 0; i < _rewardValues.Count; i++)
        {
            var v = _rewardValues[i];
            v.Update();
        }
    }
}

[System.Serializable]
public class RewardUiLineValue
{
    [SerializeField]
    private Text _valueText;
    private float _smoothValue;
    private float _value;
    float t;
    private float _lerpVal;

    public float Value
    {
        get { return _value; }
        set { _value = value; }
    }

    /// <summary>
    /// Interpolates from _smoothValue to _value with a factor rising 0.5 per second, which takes
    /// about two seconds; going from 0 to 100, it shows 50 after one second. Only Reset sets the
    /// factor back to 0, so once one animation finishes, later changes show at once.
    /// </summary>
    public void Update()
    {
        if (_smoothValue == _value)
            return;
        float val = 0;
        if (_lerpVal < 1)
        {
            val = Mathf.Lerp(_smoothValue, _value, _lerpVal);
            _lerpVal += 0.5f*Time.deltaTime;
        }
        else
        {
            _smoothValue = _value;
            val = _smoothValue;
        }
        _valueText.text = ((int) val).ToString(CultureInfo.InvariantCulture);
    }

    public void Reset()
    {
        _smoothValue = 0;
        _value = 0;
        _lerpVal = 0;
        _valueText.text = "0";
    }
}
