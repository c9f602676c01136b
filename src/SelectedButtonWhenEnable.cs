/*
 * Reselects this object as the UI selection each time it is enabled, only while a gamepad is
 * active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
public class SelectedButtonWhenEnable : MonoBehaviour
{
   

    void OnEnable()
    {
        StartCoroutine(SelectTheButton());
    }
    IEnumerator SelectTheButton()
    {
        yield return null;
        if(GameStateManager.IsGamePadActive) {
            // Clearing first makes the next call a real change, because selecting the object that
            // is already selected does nothing.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(this.gameObject);
        }
    }
}
