using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

/// <summary>
/// Loads the remote content catalogs a session offers, so that their addresses can be loaded
/// later with Addressables.LoadAssetAsync.
/// </summary>
public class AddressablesManager : MonoBehaviour
{
    public static AddressablesManager Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Loads every catalog named in the session's "downloadable" value: an array of catalog urls,
    /// or a single url.
    /// </summary>
    public void LoadCatalogs(JSONObject catalogs)
    {
        if (catalogs == null)
        {
            return;
        }
        if (catalogs.Count == 0)
        {
            LoadCatalog(catalogs.str);
            return;
        }
        for (int i = 0; i < catalogs.Count; i++)
        {
            LoadCatalog(catalogs[i].str);
        }
    }

    private void LoadCatalog(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        Debug.Log("loading catalog " + url);
        Addressables.LoadContentCatalogAsync(url).Completed += handle =>
        {
            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                Debug.Log("loaded catalog " + url);
            }
            else
            {
                Debug.LogWarning("catalog load failed " + url);
            }
        };
    }
}
