/*
 * Base for menu items: holds the item type and id key, and raises OnItemUpdated, which Menu
 * handles, when a subclass reports a user change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace JsonUI
{
    public class MenuItem : MonoBehaviour
    {
        public event Action<MenuItem> OnItemUpdated = delegate (MenuItem a) { };

        public MenuItemType type;
        public string key;
        protected string state;

        public void NotifyUpade()
        {
            OnItemUpdated(this);
        }

    }
}
