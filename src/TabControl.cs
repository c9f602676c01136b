using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of tab buttons with one page each; only the selected tab's page is shown. Tabs are
/// numbered from 0 in the order of the lists.
/// </summary>
public class TabControl : MonoBehaviour
{
    /// <summary>
    /// Raised with the tab id when the selected tab changes through OnTabSelected.
    /// </summary>
    public event Action<int> OnTabSelect = (id) => { };

    [SerializeField] private Button[] tabButtons;
    [SerializeField] private GameObject[] tabPages;

    private int tabSelectedId;

    public int TabSelectedId
    {
        get { return tabSelectedId; }
    }

    void Start()
    {
        for (int i = 0; i < tabButtons.Length; i++)
        {
            int id = i;
            tabButtons[i].onClick.AddListener(() => OnTabSelected(id));
        }
        SetTabSelected(tabSelectedId);
    }

    /// <summary>
    /// Shows the tab without raising OnTabSelect.
    /// </summary>
    public void SetTabSelected(int id)
    {
        tabSelectedId = id;
        for (int i = 0; i < tabPages.Length; i++)
        {
            tabPages[i].SetActive(i == id);
        }
    }

    /// <summary>
    /// Tab button handler. Raises OnTabSelect only when the tab changes, so a tab received from
    /// another client and applied here is sent back at most once.
    /// </summary>
    public void OnTabSelected(int id)
    {
        if (id == tabSelectedId)
        {
            return;
        }
        SetTabSelected(id);
        OnTabSelect(id);
    }
}
