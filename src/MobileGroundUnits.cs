/*
 * Holds a GPS image reference, an isOn flag and a static locationData event taking two doubles and
 * a float.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class MobileGroundUnits : MonoBehaviour
{
    #region hide
    public static event Action<double, double,float> locationData = (double a, double b, float c) => { };
    #endregion
    [SerializeField]
    Image gpsImage;
    bool isOn;
     

}
