/*
 * Holds an integer shown in a text field with a suffix and changes it by single steps clamped to a
 * range, raising ValueUpdated after each step. Taps call ValueIncreased or ValueDecreased for one
 * step. The press and release handlers set a direction that Update repeats about every 0.2 seconds
 * while the button is held. Observers cannot start or stop the held repeat.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ValueChange : MonoBehaviour
{
    public int value = 0;

    int maxValue = int.MaxValue;
    int minValue;

    public Text ValueText;
    public Text ValueRangeText;
    public string suffix = "";
    int ValueIncrease = 0;
    bool isValueChange;
    float ValueTimeStamp;

    public event Action ValueUpdated = () => { };
    int resetValue = 0;

    /// <summary>
    /// Clamps val into [min, max] before storing it, then records the range; the range text shows
    /// resetVal rather than the bounds. For example, SetValue(15, 0, 10, 5) shows 10 with range
    /// text 5.
    /// </summary>
    public void SetValue(int val, int min, int max, int resetVal)
    {
        if (val > max)
        {
            val = max;
        }
        if (val < min)
        {
            val = min;
        }
        SetValue(val);
        minValue = min;
        maxValue = max;
        resetValue = resetVal;
        ValueRangeText.text = resetValue.ToString();
    }
    /// <summary>
    /// Sets and displays the value without clamping it and without raising ValueUpdated.
    /// </summary>
    public void SetValue(int val)
    {
        value = val;
        ValueText.text = value.ToString() + suffix;
    }
    public void ValueIncresePressed()
    {
        if (DroneSettings.isObserver)
        {
            return;
        }
        isValueChange = true;
        ValueIncrease = 1;

    }
    public void ValueIncreseRelease()
    {
        if (DroneSettings.isObserver)
        {
            return;
        }
        isValueChange = false;
        ValueIncrease = 0;
    }

    public void ValuenDecreasePressed()
    {
        if (DroneSettings.isObserver)
        {
            return;
        }
        isValueChange = true;
        ValueIncrease = -1;
    }
    public void ValuenDecreaseRelease()
    {
        if (DroneSettings.isObserver)
        {
            return;
        }
        isValueChange = false;
        ValueIncrease = 0;
    }

    /// <summary>
    /// The direction is cleared after the step, so a tap leaves no direction set.
    /// </summary>
    public void ValueIncreased()
    {

        ValueIncrease = 1;
        ValueUpdate();
        ValueIncrease = 0;

    }
    public void ValueDecreased()
    {
        ValueIncrease = -1;
        ValueUpdate();
        ValueIncrease = 0;
    }

    void ValueUpdate()
    {
        ValueTimeStamp = Time.time;
        value += ValueIncrease;
        if (value < minValue)
        {
            value = minValue;
        }
        else if (value > maxValue)
        {
            value = maxValue;
        }
        ValueText.text = value.ToString() + suffix;
       
        ValueUpdated();
    }
    void Update()
    {
        if (isValueChange)
        {
            // ValueUpdate refreshes the timestamp, so a held button moves one step about every 0.2
            // s. Holding increase for 1 s from 5 with a max of 10 reaches 10, and each later step
            // stays clamped but still raises ValueUpdated.
            if ((Time.time - ValueTimeStamp) > 0.2f)
            {
                ValueUpdate();
            }
        }
    }

}
