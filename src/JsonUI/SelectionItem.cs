/*
 * Selection group that Menu uses for both single- and multiple-choice items. LoadOption builds one
 * toggle per option string, user clicks notify Menu, and SetSelectedOptions applies incoming state
 * without notifying. toggleList and optionsList are index-aligned, mapping toggles to option
 * strings in both directions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

using Sfs2X.Entities.Data;

namespace JsonUI
{
    public class SelectionItem : MenuItem
    {
        [SerializeField] TMP_Text selectItemText = default;
        [SerializeField] Toggle toggleItem = default;

        List<Toggle> toggleList = new List<Toggle>();
        List<string> optionsList = new List<string>();

        [SerializeField] string selectedOption;

        bool isClicked;

        public void LoadOption(string selectionName, ISFSArray optionsArray)
        {
            // An empty options array builds nothing and leaves the label unset; the item then
            // reports no selection.
            if (optionsArray.Count <= 0)
            {
                return;
            }
            selectItemText.text = selectionName;
            string opt = optionsArray.GetUtfString(0);
            // The template toggle takes the first option. Clones are made before it is
            // initialized, so they do not copy its label or its added EventTrigger.
            toggleList.Add(toggleItem);
            optionsList.Add(opt);

            for (int i = 1; i < optionsArray.Count; i++)
            {
                Toggle newToggle = Instantiate(toggleItem, this.transform);
                string newOption = optionsArray.GetUtfString(i);
                initItem(newToggle, newOption);
                toggleList.Add(newToggle);
                optionsList.Add(newOption);
            }
            initItem(toggleItem, opt);
        }

        void initItem(Toggle toggle, string option)
        {
            // Passing true also finds a label on an inactive child.
            toggle.GetComponentInChildren<TMP_Text>(true).text = option;
            toggle.onValueChanged.AddListener((bool value) =>
            {
                CheckSelectedOptions();
            });
            // PointerUp sets isClicked and the following value change consumes it, so only a
            // change after a pointer release calls NotifyUpade.
            toggle.gameObject.AddComponent<EventTrigger>().triggers.Add(Util.CreateEntry(EventTriggerType.PointerUp, OnClicked));
        }

        void OnClicked()
        {
            Debug.Log("On clicked");
            isClicked = true;
        }

        void CheckSelectedOptions()
        {
            Debug.Log("CheckSelectedOption ");
            if (isClicked)
            {
                isClicked = false;
                NotifyUpade();
            }
        }

        public ISFSArray GetSelectedOptions()
        {
            ISFSArray options = new SFSArray();
            for (int i = 0; i < toggleList.Count; i++)
            {
                if (toggleList[i].isOn)
                {
                    options.AddUtfString(optionsList[i]);
                }
            }

            return options;
        }
        /// <summary>
        /// Resets every toggle, then turns on each known option; e.g. state [b, x] with options [a,
        /// b, c] turns on only b. isClicked is cleared first so these changes stay silent.
        /// </summary>
        public void SetSelectedOptions(ISFSArray optionsArray)
        {
            isClicked = false;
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
                }
            }
        }
    }
}
