/*
 * Wraps a Unity UI Dropdown so that listeners hear only about selections the user makes. A
 * pointer-down or submit on the object sets a flag, and the dropdown's next onValueChanged clears
 * that flag and raises OnValueChanged. Values set from code while no click is pending raise
 * nothing. Value, SetValue and SetList look up the Dropdown on demand, so they work even before
 * Awake has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Dropdown that notifies only about value changes made by the user
/// </summary>
public class BoundaryDropDown : MonoBehaviour
{
    public int Value
    {
        get
        {
            if (dropdown == null)
                dropdown = GetComponent<Dropdown>();
            return dropdown.value;
        }
        set
        {
            if (dropdown == null)
                dropdown = GetComponent<Dropdown>();
            dropdown.value = value;
        }
    }

    /// <summary>
    /// Invokes when an dropdown value changed
    /// </summary>
    public event Action OnValueChanged = delegate { };

    Dropdown dropdown;
    /// <summary>
    /// Set by OnClicked and consumed by the next OnUpdate, so one click lets through at most one
    /// OnValueChanged.
    /// </summary>
    bool isClicked = false;

    private void Awake()
    {
        dropdown = GetComponent<Dropdown>();
        dropdown.onValueChanged.AddListener(OnUpdate);
        // The EventTrigger is added at runtime, and both pointer-down and keyboard or gamepad
        // submit count as user interaction.
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        trigger.triggers.Add(Util.CreateEntry(EventTriggerType.PointerDown, OnClicked));
        trigger.triggers.Add(Util.CreateEntry(EventTriggerType.Submit, OnClicked));
    }

    public void OnClicked()
    {
        isClicked = true;
    }

    public void OnUpdate(int val)
    {
        if (isClicked)
        {
            isClicked = false;
            OnValueChanged();
        }
    }

    public void SetValue(int val)
    {
        if (dropdown == null)
            dropdown = GetComponent<Dropdown>();
        dropdown.value = val;
    }

    public void SetList(List<string> list)
    {
        if (dropdown == null)
            dropdown = GetComponent<Dropdown>();
        // Replaces every option with the given list, in list order.
        dropdown.ClearOptions();
        dropdown.AddOptions(list);
    }

}
