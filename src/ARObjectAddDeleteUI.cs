/*
 * Wires the child buttons named Add and Delete to toggle marker add mode and to delete the
 * selected marker. The add toggle is mirrored into ARMarkerManager.isAddActive, which ARMarkerMap
 * and PlaceARObject check before turning a click into a marker. Both buttons are ignored for
 * observers and camera observers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ARObjectAddDeleteUI : MonoBehaviour
{
    #region hide
    public static event Action<bool> onAddClicked = (bool a) => { };
    public static event Action onDeleteClicked = () => { };
    #endregion

    /// <summary>
    /// Local add-mode state, flipped on each allowed click and copied to the manager.
    /// </summary>
    bool AddButtonActive = false;

    Image addButtonImage;
    [SerializeField]
    Sprite addNormalSprite;
    [SerializeField]
    Sprite addSelectedSprite;



    // Start is called before the first frame update
    void Start()
    {

        Button[] buttons = GetComponentsInChildren<Button>();

        if (buttons.Length != 0)
        {
            foreach (Button btn in buttons)
            {
                if (btn.name == "Add")
                {
                    btn.onClick.AddListener(AddClicked);
                    addButtonImage = btn.GetComponent<Image>();
                }
                else
                if (btn.name == "Delete")
                {
                    btn.onClick.AddListener(DeleteClicked);
                }
            }
        }
    }

    void AddClicked()
    {
        if (DroneSettings.isObserver || DroneSettings.userType == UserType.CAMERA_OBSERVER)
        {
            return;
        }

        AddButtonActive = !AddButtonActive;
        ARMarkerManager.Instance.isAddActive = AddButtonActive;
        if (AddButtonActive)
        {
            addButtonImage.sprite = addSelectedSprite;
        }
        else
        {
            addButtonImage.sprite = addNormalSprite;
        }

        onAddClicked(AddButtonActive);
    }

    void DeleteClicked()
    {

        if (DroneSettings.isObserver || DroneSettings.userType == UserType.CAMERA_OBSERVER)
        {
            return;
        }
        // Only type-2 markers are actually deleted, but onDeleteClicked is raised either way.
        ARMarkerManager.Instance.RemoveMarkerSelected();
        onDeleteClicked();
    }
}
