/*
 * Builds and maintains a menu from the shared ISFSObject in menuSFSO, whose "title" and "items"
 * fields describe it. UpdateMenu runs at Start and on each JsonMenu network update: a new title
 * destroys every item and rebuilds, otherwise items are matched by "id" and either updated in
 * place or created. When the user changes an item, its handler writes the new "state" into the
 * matching entry of menuSFSO and calls menuNetwork.Send. The panel is toggled by the left-hand XR
 * menu button or an input action, except for crew outside the pilot cockpit.
 */
using Mapbox.Unity.MeshGeneration;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.XR;

using Sfs2X.Entities.Data;

namespace JsonUI
{
    public class Menu : MonoBehaviour
    {

        [SerializeField] GameObject menuObject = default;
        [SerializeField] Transform menuParent = default;
        [SerializeField] ScrollRect scrollRect = default;

        [SerializeField] ButtonItem buttonPrefab = default;
        [SerializeField] SelectionItem singelSelectionPrefab = default;
        [SerializeField] SelectionItem multiSelectionPrefab = default;
        string loadedTitle = "";

        /// <summary>
        /// Keyed by each item's "id"; cleared on a title change so every item is created fresh.
        /// </summary>
        public Dictionary<string, MenuItem> menuItems = new Dictionary<string, MenuItem>();
        /// <summary>
        /// Static and shared: UpdateMenu reads it, and the item handlers edit it in place before
        /// sending.
        /// </summary>
        public static ISFSObject menuSFSO;
        public static bool menuEnabled;
        Network.JsonMenu menuNetwork;
        UnityEngine.XR.InputDevice leftHandDevice;
        public InputActionReference activateButton;
        bool menuButtonRelease = false;
        bool isMenuPressed = false;

        void Start()
        {
            // Runs before menuNetwork is assigned; building items only subscribes handlers, and
            // menuNetwork is used only once the user changes an item.
            UpdateMenu();
            menuNetwork = (Network.JsonMenu)Network.NetworkVariables.Instance.GetVariableInstance<Network.JsonMenu>();
            menuNetwork.OnJsonMenuUpdate += UpdateMenu;
            activateButton.action.started += OnMenuPressed;
        }
        void OnDestroy()
        {
            menuNetwork.OnJsonMenuUpdate -= UpdateMenu;
            activateButton.action.started -= OnMenuPressed;
        }
        /// <summary>
        /// Flips the static flag and the panel together. Opening forces an immediate layout rebuild
        /// so newly added items are laid out before display. The laser pointer follows the menu
        /// except when DualCockpitController.mode is "1".
        /// </summary>
        void ToggleMenu()
        {
            menuEnabled = !menuEnabled;
            menuObject.SetActive(menuEnabled);
            if (menuEnabled)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(menuParent.GetComponent<RectTransform>());
            }
            Debug.Log("mode  " + DualCockpitController.mode);
            if (DualCockpitController.mode != "1")
            {
                XRManager.Instance.SetLaserPointer(menuEnabled);
            }
        }
        private void OnMenuPressed(InputAction.CallbackContext ctx)
        {
            Debug.Log("menu pressed");
            // Crew members control the menu only from the pilot cockpit; elsewhere the press is
            // ignored.
            if (!HandRaiseController.isPilotCockpit && DroneSettings.isCrew)
            {
                return;
            }
            ToggleMenu();
        }
        void Update()
        {
            if (!HandRaiseController.isPilotCockpit && DroneSettings.isCrew)
            {
                return;
            }
            if (XRManager.Instance.GetLeftDown(XRManager.Button.Menu))
            {
                ToggleMenu();
            }
            // The delta is always zero, so the scroll velocity is reset every frame and the list
            // does not keep coasting after a drag.
            Vector2 scrollDelta = Vector2.zero;
            scrollDelta.x = 0;
            scrollRect.velocity = scrollDelta * 200f;
        }

        void UpdateMenu()
        {
            // Nothing is built until menu data has arrived.
            if (menuSFSO == null) return;
            string titleState = menuSFSO.GetUtfString("title");

            // Example: with "Main" loaded, a payload titled "Setup" destroys all items, while
            // another "Main" payload keeps them and only applies changes. Destroy completes at end
            // of frame, but the dictionary is cleared at once so new items can reuse the same ids.
            if (loadedTitle != titleState)
            {
                Debug.Log("creating menu" + titleState);
                loadedTitle = titleState;
                foreach (MenuItem mm in menuItems.Values)
                {
                    Destroy(mm.gameObject);
                }
                menuItems.Clear();
            }

            ISFSArray titleItemArray = menuSFSO.GetSFSArray("items");

            if (titleItemArray != null)
            {
                for (int i = 0; i < titleItemArray.Count; i++)
                {
                    ISFSObject item = titleItemArray.GetSFSObject(i);
                    string itemKey = item.GetUtfString("id");
                    // An id repeated within the array is created by its first entry and updated by
                    // the later one.
                    if (menuItems.ContainsKey(itemKey))
                    {
                        UpdateItem(itemKey, item);
                    }
                    else
                    {
                        AddItem(itemKey, item);
                    }
                }

            }
        }

        public MenuItem GetButton(string key)
        {
            if (menuItems.ContainsKey(key))
            {
                return menuItems[key];
            }
            return null;
        }

        /// <summary>
        /// Select items take "state" as an array of chosen option strings. Buttons read "state" as
        /// pressed only when it equals "Clicked", and also refresh their label from "text".
        /// </summary>
        void UpdateItem(string key, ISFSObject sfso)
        {
            if (menuItems[key].type == MenuItemType.MUltiSelect || menuItems[key].type == MenuItemType.SingleSelect)
            {
                ISFSArray stateArray = sfso.GetSFSArray("state");
                SelectionItem item = (SelectionItem)menuItems[key];
                item.SetSelectedOptions(stateArray);
            }
            else if (menuItems[key].type == MenuItemType.Button)
            {
                bool state = sfso.GetUtfString("state") == "Clicked" ? true : false;
                ButtonItem item = (ButtonItem)menuItems[key];
                item.SetButtonState(state);
                item.Load(sfso.GetUtfString("text"));
            }
        }

        /// <summary>
        /// Entries with no "type", or a type other than "button" or "select", never enter
        /// menuItems, so they are retried on each later update.
        /// </summary>
        void AddItem(string key, ISFSObject sfso)
        {
            if (sfso.ContainsKey("type"))
            {
                string itemType = sfso.GetUtfString("type");
                if (itemType == "button")
                {
                    AddButtonItem(key, sfso);
                }

                if (itemType == "select")
                {
                    AddSelectItem(key, sfso);
                }
            }
        }

        void AddButtonItem(string key, ISFSObject sfso)
        {
            ButtonItem newItem = Instantiate(buttonPrefab, menuParent);
            newItem.type = MenuItemType.Button;
            newItem.key = key;
            string text = sfso.GetUtfString("text");
            newItem.Load(text);
            newItem.OnItemUpdated += ButtonClickUpdate;
            menuItems.Add(key, newItem);
        }

        void ButtonClickUpdate(MenuItem item)
        {
            ISFSObject button = GetSFSObject(item.key);
            // An unclicked button writes an empty string as its state.
            string state = ((ButtonItem)item).isClicked ? "Clicked" : "";
            if (button != null)
            {
                button.PutUtfString("state", state);
            }
            // Send runs even when the id is not found in menuSFSO, in which case no state was
            // written.
            menuNetwork.Send();
        }

        /// <summary>
        /// "multiple" defaults to false when absent. Both kinds are SelectionItem instances; the
        /// type tag records which prefab was used.
        /// </summary>
        void AddSelectItem(string key, ISFSObject sfso)
        {
            bool isMulti = false;
            if (sfso.ContainsKey("multiple"))
            {
                isMulti = sfso.GetBool("multiple");
            }

            SelectionItem newItem;
            if (isMulti)
            {
                newItem = Instantiate(multiSelectionPrefab, menuParent);
                newItem.type = MenuItemType.MUltiSelect;
            }
            else
            {
                newItem = Instantiate(singelSelectionPrefab, menuParent);
                newItem.type = MenuItemType.SingleSelect;
            }
            newItem.key = key;
            string name = sfso.GetUtfString("text");
            ISFSArray menuArray = sfso.GetSFSArray("options");
            newItem.LoadOption(name, menuArray);
            newItem.OnItemUpdated += SelectionUpdate;
            menuItems.Add(key, newItem);
            // Applies the initial "state" right away; SetSelectedOptions clears the click flag so
            // this does not echo back as a user change.
            UpdateItem(key, sfso);
        }

        /// <summary>
        /// Searches the current menuSFSO items by "id" so the edit lands in the shared data that is
        /// sent.
        /// </summary>
        ISFSObject GetSFSObject(string key)
        {
            ISFSArray options = menuSFSO.GetSFSArray("items");
            ISFSObject obj = null;

            // If no id matches, null is returned.
            for (int i = 0; i < options.Count; i++)
            {
                if (options.GetSFSObject(i).GetUtfString("id") == key)
                {
                    obj = options.GetSFSObject(i);
                    break;
                }
            }
            return obj;
        }

        void SelectionUpdate(MenuItem item)
        {
            ISFSObject obj = GetSFSObject(item.key);

            ISFSArray state = ((SelectionItem)item).GetSelectedOptions();
            if (obj != null)
            {
                obj.PutSFSArray("state", state);
            }
            menuNetwork.Send();
        }
    }
}
