/*
 * Single-choice group that tracks its chosen option in selectedOption and notifies only when a
 * user click selects a different option. Toggles are built from the options array, with the
 * template toggle serving the first option and initialized after cloning so clones do not copy its
 * label or EventTrigger.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

using Sfs2X.Entities.Data;

namespace JsonUI
{
    public class SingleSelectItem : MenuItem
    {
        [SerializeField] TMP_Text selectItemText = default;
        [SerializeField] Toggle toggleItem = default;
        
        List<Toggle> toggleList = new List<Toggle>();
        List<string> optionsList = new List<string>();

        [SerializeField] string selectedOption;

        bool isClicked;

        public void LoadOption(string selectionName, ISFSArray optionsArray)
        {
            selectItemText.text = selectionName;
            string opt = optionsArray.GetUtfString(0);
            toggleList.Add(toggleItem);
            optionsList.Add(opt);

            for (int i=1; i<optionsArray.Count; i++) {
                Toggle newToggle = Instantiate(toggleItem, this.transform);
                string newOption = optionsArray.GetUtfString(i);
                initItem(newToggle, newOption);
                toggleList.Add(newToggle);
                optionsList.Add(newOption);
            }
            initItem(toggleItem, opt);
        }

        void initItem(Toggle toggle, string option) {
            toggle.GetComponentInChildren<TMP_Text>().text = option;
            // Only a toggle turning on counts; the previously chosen toggle turning off is
            // ignored.
            toggle.onValueChanged.AddListener((bool value) =>
            {
                if (value)
                {
                    CheckSelectedOption(option);
                }
            });
            toggle.gameObject.AddComponent<EventTrigger>().triggers.Add(Util.CreateEntry(EventTriggerType.PointerUp, OnClicked));
        }

        void OnClicked() {
            Debug.Log("On clicked");
            isClicked = true;
        }

        /// <summary>
        /// Needs both a preceding PointerUp and a changed choice: clicking the option already
        /// selected sends nothing, and the flag is reset either way.
        /// </summary>
        void CheckSelectedOption(string option)
        {
            Debug.Log("CheckSelectedOption ");
            if (isClicked)
            {
                isClicked = false;
                if (selectedOption != option)
                {
                    selectedOption = option;
                    NotifyUpade();
                }
            }
        }

        public string GetSelectedOption()
        {
            return selectedOption;
        }

        
        public void SetSelectedOption(ISFSArray optionsArray)
        {
            isClicked = false;
            // Cleared first, then set to each matched entry in turn, so state ["b", "c"] turns
            // both toggles on and leaves selectedOption as "c"; with no match it stays null.
            selectedOption = null;
            for (int i = 0; i < toggleList.Count; i++)
            {
                toggleList[i].isOn = false;
            }

            for (int j = 0; j < optionsArray.Count; j++)
            {
                string objState = optionsArray.GetUtfString(j);
                int optIndex = optionsList.IndexOf(objState);
                if (optIndex != -1)
                {
                    toggleList[optIndex].isOn = true;
                    selectedOption = objState;
                }
            }
        }


    }
}
