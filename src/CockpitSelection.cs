/*
 * Cycles the cockpit and avatar choices stored in DroneSettings on button clicks and updates the
 * button labels.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class CockpitSelection : MonoBehaviour
{

    [SerializeField]
    Text buttonText;
    
    [SerializeField]
    Text avtarText;

    public void OnCockpitChangeClick()
    {
        // Cockpit ids wrap from 1 back to 0; cockpit 0 uses flat screen mode 0 and cockpit 1 uses
        // 360 mode 1, and the label is 1-based, e.g. id 1 shows "cockpit 2".
        DroneSettings.cockpitModelId++;
        if(DroneSettings.cockpitModelId > 1)
            DroneSettings.cockpitModelId = 0;

        if(DroneSettings.cockpitModelId == 0)
            DroneSettings.screenMode = 0;
        else
            DroneSettings.screenMode = 1;

        buttonText.text = "cockpit " + (DroneSettings.cockpitModelId + 1);
    }
    
    public void OnAvatarChangeClick()
    {
        // Avatar ids cycle 0, 1, 2, then back to 0.
        DroneSettings.AvatarId++;
        if(DroneSettings.AvatarId > 2)
            DroneSettings.AvatarId = 0;

        switch(DroneSettings.AvatarId)
        {
            case 0:
                avtarText.text = "Avatar: Male 1";
                break;
            case 1:
                avtarText.text = "Avatar: Male 2";
            break;

            case 2:
            avtarText.text = "Avatar: Female 1";
            break;
        }
    }
}
