/*
 * Builds a paged UI list of marker buttons that mirrors ARMarkerManager, and drives the auto-fly
 * button. Start sets up the optional AutoFly/FlyButton toggle, adds items for existing markers,
 * then subscribes to marker add, remove and select events, the page buttons, auto-fly status
 * messages and mission end. Each add or remove recomputes numberofPages from the item count, and
 * UpdatePage slides placeListParent by whole page widths and shows or hides the arrows and page
 * text. Clicking an item calls ARMarkerManager.ItemSelected, and the resulting onMarkerSelected
 * highlights the item, enables flying and jumps to its page; FlyStart then sends that marker or a
 * cancel.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ARMakerListMenu : MonoBehaviour
{
    [SerializeField] private RectTransform placeListParent;
    [SerializeField] private GameObject ARMakerMenuItemLPrefab;
    [SerializeField] private GameObject ARMakerMenuItemGroundPrefab;
    [SerializeField] private GameObject AdminItemPrefab;
    [SerializeField] private GameObject NextButton;
    [SerializeField] private GameObject PrevButton;
    /// <summary>
    /// Horizontal distance in UI units between pages; page n sits at x = -(n - 1) * pageWidth.
    /// </summary>
    [SerializeField] private int pageWidth = 463;
    /// <summary>
    /// Recomputed on every add and remove, so the serialized value only matters until the first
    /// marker arrives.
    /// </summary>
    [SerializeField] private int numberofPages = 1;
    [SerializeField] private int itemsPerPage = 6;
    /// <summary>
    /// Current page, counted from 1.
    /// </summary>
    [SerializeField] private int pageSelected = 1;


    [SerializeField] private Text pageText;
    private GameObject autoflyObject;
    ToggleButton flyButtonToggle;
    /// <summary>
    /// Local auto-fly state, set at once by FlyStart and overwritten by the server's status in
    /// OnAutoFlyStatus.
    /// </summary>
    bool flyStarted;


    Dictionary<int, ARMarkerMenuItem> list = new Dictionary<int, ARMarkerMenuItem>();

    /// <summary>
    /// Highlighted marker id and the one FlyStart sends; it starts at 1, so flying can begin before
    /// any selection if marker 1 is listed.
    /// </summary>
    int prevSelectedId = 1;

    void Start()
    {
        // Without this child, autoflyObject and flyButtonToggle stay null, which is why later
        // calls reach them through ?.
        Transform buttonFly = transform.Find("AutoFly/FlyButton");
        if (buttonFly != null)
        {
            autoflyObject = transform.Find("AutoFly").gameObject;
            buttonFly.GetComponent<Button>().onClick.AddListener(FlyStart);
            flyButtonToggle = buttonFly.GetComponent<ToggleButton>();
            if(flyButtonToggle == null)
            {
                flyButtonToggle = buttonFly.gameObject.AddComponent<ToggleButton>();
            }
            flyButtonToggle.LoadFromAddresables("autofly_start_button",
                                                "autofly_stop_button",
                                                "autofly_start_gp",
                                                "autofly_stop_gp");
            flyButtonToggle.LoadDisableSprite("autofly_start_disabled.png", false);
            // Hidden until AddMarker has a marker to fly to.
            autoflyObject.SetActive(false);
        }
        // Existing markers never raise onAddMaker, so they are added before subscribing.
        foreach (var item in ARMarkerManager.Instance.MakerDictionary.Values)
        {
            AddMarker(item);
        }

        ARMarkerManager.onAddMaker += AddMarker;
        ARMarkerManager.onRemoveMaker += RemoveMarker;
        ARMarkerManager.onMarkerSelected += MarkerSelected;


        NextButton.GetComponent<Button>().onClick.AddListener(NextClicked);
        PrevButton.GetComponent<Button>().onClick.AddListener(PrevClicked);
        SmartfoxPublicMessages.OnAutoFlyStatus += OnAutoFlyStatus;

        GameStateManager.onMissionEnd += OnMissionEnd;
    }

    void OnDestroy()
    {
        ARMarkerManager.onAddMaker -= AddMarker;
        ARMarkerManager.onRemoveMaker -= RemoveMarker;
        ARMarkerManager.onMarkerSelected -= MarkerSelected;

        SmartfoxPublicMessages.OnAutoFlyStatus -= OnAutoFlyStatus;
        GameStateManager.onMissionEnd -= OnMissionEnd;
    }

    public void FlyStart()
    {
        if (!flyStarted)
        {
            // Flying starts only when the selected id is listed; otherwise flyStarted stays false
            // and the toggle shows off.
            if (list.ContainsKey(prevSelectedId))
            {
                flyStarted = true;
                // The marker is read from the manager's dictionary, not from list, so both must
                // hold this id.
                ARMarker marker = ARMarkerManager.Instance.MakerDictionary[prevSelectedId];
                SmartfoxManager.instance.sfsPublicMessages.SendAutoFly(marker);
            }
        }
        else
        {
            SmartfoxManager.instance.sfsPublicMessages.SendAutoFlyCancel();
            flyStarted = false;
        }

        // The toggle shows the local state at once; a later OnAutoFlyStatus can overwrite it.
        flyButtonToggle.isOn = flyStarted;
        SoundManager.instance.PlayButtonClick();
    }

    void OnAutoFlyStatus(int status)
    {
        // Only status 1 counts as flying; every other value resets the toggle.
        if (status == 1)
        {
            flyStarted = true;
        }
        else
        {
            flyStarted = false;
        }

        if (flyButtonToggle != null)
        {
            flyButtonToggle.isOn = flyStarted;
        }
    }

    public void NextClicked()
    {
        Debug.Log("Next clicked");
        
        if (pageSelected < numberofPages)
        {
            pageSelected++;
            UpdatePage();
        }
        SoundManager.instance.PlayButtonClick();
    }

    public void PrevClicked()
    {
        if (pageSelected > 1)
        {
            pageSelected--;
            UpdatePage();
        }
        SoundManager.instance.PlayButtonClick();
    }


    void UpdatePage()
    {
        // Example: with pageWidth 463, page 3 moves the list to x = -926.
        placeListParent.anchoredPosition = new Vector2(-(pageSelected - 1) * pageWidth, 0);

        // Next is shown on every page before the last and hidden on the last or only page.
        if (pageSelected > 0 && pageSelected < numberofPages)
        {
            NextButton.SetActive(true);
        }
        else
        {
            NextButton.SetActive(false);
        }

        // Prev is hidden on page 1 and shown on later pages.
        if (pageSelected > 1 && pageSelected <= numberofPages)
        {
            PrevButton.SetActive(true);
        }
        else
        {
            PrevButton.SetActive(false);
        }

        if (numberofPages > 1)
        {
            pageText.gameObject.SetActive(true);
        }
        else
        {
            pageText.gameObject.SetActive(false);
        }

        // Gives text such as "2/3"; the text is set even while hidden.
        pageText.text = pageSelected.ToString() + "/" + numberofPages.ToString();
    }

    void AddMarker(ARMarker marker)
    {
        GameObject markerObject;
        // The prefab choice differs from the 3D list: 2 gives ARMakerMenuItemLPrefab, 0 the admin
        // item, and any other value, including 1, the ground item.
        if (marker.type == 2)
        {
            markerObject = Instantiate(ARMakerMenuItemLPrefab, placeListParent, false);
        }

        else if (marker.type == 0)
        {
            markerObject = Instantiate(AdminItemPrefab, placeListParent, false);
        }

        else
        { 
            markerObject = Instantiate(ARMakerMenuItemGroundPrefab, placeListParent, false);
        }
        ARMarkerMenuItem markerMenuItem = markerObject.GetComponent<ARMarkerMenuItem>();
        markerMenuItem.SetPlace(marker.id + "", marker.placeName);
        // The id is copied to a local so the click lambda captures this value rather than reading
        // the marker later.
        int key = marker.id;
   
        // Observers get items with no click handler, so they cannot change the selection.
        if (!DroneSettings.isObserver)
        {
            markerObject.GetComponent<Button>().onClick.AddListener(() => ARMarkerManager.Instance.ItemSelected(key));
        }

        // A duplicate id throws here, after the item has already been instantiated.
        list.Add(marker.id, markerMenuItem);

        // Rounds up: with 6 per page, 6 items give 1 page and 7 give 2; with 0 items, (0 - 1) / 6
        // truncates to 0, giving 1 page.
        numberofPages = 1 + (list.Count - 1) / itemsPerPage;

        autoflyObject?.SetActive(true);

        UpdatePage();
    }

    void RemoveMarker(int key)
    {
        Destroy(list[key].gameObject);
        list.Remove(key);
      
        // Same formula as in AddMarker, so an empty list still counts as 1 page.
        numberofPages = 1 + (list.Count - 1) / itemsPerPage;
        if (list.Count < 1)
        {
            autoflyObject?.SetActive(false);
        }

        // Clamps the current page so it never points past the end after the list shrinks.
        if (pageSelected > numberofPages)
        {
            pageSelected = numberofPages;
        }

        UpdatePage();
        // Flying stays disabled after any removal until a new selection, since the removed marker
        // may have been the selected one.
        flyButtonToggle?.SetEnable(false);
    }

    void MarkerSelected(int id)
    {
        if (list.ContainsKey(prevSelectedId))
        {
            list[prevSelectedId].SetPlaceSelected(false);
        }

        list[id].SetPlaceSelected(true);
        prevSelectedId = id;

        flyButtonToggle?.SetEnable(true);

        // The page comes from the item's sibling index under placeListParent, so this assumes the
        // items are its only children, in order; e.g. index 7 with 6 per page gives page 2.
        int index = list[prevSelectedId].transform.GetSiblingIndex();
        int page = 1 + index / itemsPerPage;
        if (page <= numberofPages)
        {
            pageSelected = page;
            UpdatePage();
        }
    }

    void OnMissionEnd()
    {
        // Hides the whole menu; its subscriptions stay until OnDestroy.
        gameObject.SetActive(false);
    }
}
