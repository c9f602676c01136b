/*
 * A toggle group built from an options array that reports user changes through NotifyUpade. A
 * PointerUp on any toggle sets isClicked, and the next value change consumes it, so changes made
 * by SetSelectedOptions stay silent. GetSelectedOptions lists every toggle that is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Sfs2X.Entities.Data;

namespace JsonUI
{
    public class MultiSelectItem : MenuItem
    {
        [SerializeField] TMP_Text selectItemText = default;
        [SerializeField] Toggle toggleItem = default;

        List<Toggle> toggleList = new List<Toggle>();
        List<string> optionsList = new List<string>();

        [SerializeField] string selectedOption;

        bool isClicked;

        /// <summary>
        /// The prefab's own toggle serves the first option and clones serve the rest. The template
        /// is initialized only after cloning, so clones do not copy its label or its added
        /// EventTrigger. A second call would append to both lists again.
        /// </summary>
        public void LoadOption(string selectionName, ISFSArray optionsArray)
        {
            selectItemText.text = selectionName;
            string opt = optionsArray.GetUtfString(0);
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
            toggle.GetComponentInChildren<TMP_Text>().text = option;
            toggle.onValueChanged.AddListener((bool value) =>
            {
                CheckSelectedOptions();
            });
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
            // toggleList and optionsList share indexes, e.g. options [a, b, c] with b and c on
            // returns [b, c].
            for (int i = 0; i < toggleList.Count; i++)
            {
                if (toggleList[i].isOn)
                {
                    options.AddUtfString(optionsList[i]);
                }
            }

            return options;
        }
        public void SetSelectedOptions(ISFSArray optionsArray)
        {
            // Clearing the flag first keeps the value changes below from notifying; strings not in
            // optionsList are ignored.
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
