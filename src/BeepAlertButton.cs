/*
 * Its Start and Update hooks are empty, so this component does no work at runtime.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.EventSystems;

public class BeepAlertButton : MonoBehaviour
{
    void Start()
    {

    }


    void Update()
    {

    }
}
