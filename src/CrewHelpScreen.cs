/*
 * Shows a help panel the first time this help step is reached: the panel opens when helpId is at
 * or beyond the saved progress, and closing it saves helpId plus one as the new progress.
 */
using UnityEngine;
using UnityEngine.UI;
using PathCreation;


public class CrewHelpScreen : MonoBehaviour
{
    [SerializeField]
    private int helpId;
    [SerializeField]
    private GameObject helpScreen;
    [SerializeField]
    private Button closeButton;
    // Start is called before the first frame update
    void Start()
    {
        // With nothing saved the default is 1, so on a first run every helpId of 1 or more shows
        // its panel.
        var savedIndex = PlayerPrefs.GetInt("crewhelp", 1);
        if(helpId >= savedIndex)
        {
            helpScreen.SetActive(true);
        }        
        closeButton.onClick.AddListener(OnCloseClicked);

    }

    private void OnCloseClicked()
    {
        helpScreen.SetActive(false);
        PlayerPrefs.SetInt("crewhelp", helpId + 1);
        PlayerPrefs.Save();
    }
    
}
