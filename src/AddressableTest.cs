/*
 * Addressables test harness. At start it loads a remote content catalog and logs the outcome. A
 * button handler loads the asset at the address typed into the input field and spawns it at this
 * object's local origin.
 */
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class AddressableTest : MonoBehaviour
{
    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private TMP_Text statusText;

    void Start()
    {
        Load();
    }

    public async void Load()
    {
        var x = Addressables.LoadContentCatalogAsync("https://cdn.example/unity/Android/catalog_main.json");
        // Because Load is async void, callers cannot observe failures, and the status is only
        // logged.
        await x.Task;
        Debug.Log("loaded catalogs");
        if (x.Status == AsyncOperationStatus.Succeeded) Debug.Log("loading object");
    }


    private IEnumerator LoadObjectRemote(string str, Vector3 pos, Quaternion rot)
    {
        var op = Addressables.LoadAssetAsync<GameObject>(str);
        var startTime = Time.time;

        while (!op.IsDone) yield return null;
        // A load with no result shows a status message instead of spawning anything.
        if (op.Result == null)
        {
            statusText.text = "Load failed";
            yield break;
        }
        var objInstance = Instantiate(op.Result, transform);
        objInstance.transform.localPosition = pos;
        objInstance.transform.localRotation = rot;
    }
    public void LoadClicked()
    {
        StartCoroutine(LoadObjectRemote(inputField.text,Vector3.zero,Quaternion.identity));
    }
}
