using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(LoadMenu());
        // This stops the screen from dimming for the rest of the app, not only while loading.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    IEnumerator LoadMenu()
    {
        // The splash stays visible for one second before the menu loads.
        yield return new WaitForSeconds(1);
        SceneManager.LoadScene("MenuPC");
    }
}
