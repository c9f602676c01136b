/*
 * Spawns a 2D or 3D popup prefab as a child, chosen by DroneSettings.is2d, and hands it the
 * message and both callbacks.
 */
using System;
using UnityEngine;

public class PopupWindowManager : MonoBehaviour
{
    [SerializeField]
    PopupWindow popup2d;

    [SerializeField]
    PopupWindow popup3d;

    public static PopupWindowManager Instance;

    private void Awake()
    {
        // The last instance to wake overwrites the static reference.
        Instance = this;
    }

    public void CreateWindow(string message, Action yesCallback, Action cancelCallback)
    {
        PopupWindow newWindow;
        if(DroneSettings.is2d)
        {
            newWindow = Instantiate(popup2d, transform);
        }
        else
        {
            newWindow = Instantiate(popup3d, transform);
        }

        newWindow.SetWindow(message, yesCallback, cancelCallback);
    }
}
