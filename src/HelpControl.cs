/*
 * Picks the help image for the current game mode and keeps the help panel's open state in sync
 * with the remote side through SmartfoxManager. Local changes from the buttons or the H key toggle
 * the panel and then send its state. Remote updates only set the panel, so a received state is not
 * sent back out.
 */
using UnityEngine;
using UnityEngine.UI;
public class HelpControl : MonoBehaviour
{
    public Button helpButton;
    public Button helpButton2;
    [SerializeField] GameObject helpPanel;
    [SerializeField] Image helpImage;
    [SerializeField] Sprite freeFlightSprite;
    [SerializeField] Sprite tourismSprite;
    [SerializeField] Sprite gimbalTourSprite;
    private void Awake()
    {
        // In standard mode both help buttons are hidden; helpButton2 is optional and may be
        // unassigned.
        if (ConfigLoader.standardMode)
        {
            helpButton.gameObject.SetActive(false);
            if(helpButton2!=null)
            {
                helpButton2.gameObject.SetActive(false);
            }
        }

    }
    void Start()
    {
        // Free flight and robot modes share one sprite, tourism picks by gimbal setting, and
        // discovery uses the gimbal sprite; any other mode keeps the image's existing sprite.
        if (GameStateManager.gameMode == GameStateManager.FreeFlightMode||GameStateManager.IsRobotMode)
        {
            helpImage.sprite = freeFlightSprite;
        }
        else if (GameStateManager.gameMode == GameStateManager.TourismMode)
        {
            if (DroneSettings.isGimbal)
            {
                helpImage.sprite = gimbalTourSprite;
            }
            else
            {
                helpImage.sprite = tourismSprite;
            }
           
        }
        else if(GameStateManager.IsDiscoveryMode)
        {
            helpImage.sprite    = gimbalTourSprite;
        }
        SmartfoxManager.onHelpUpdate += RemoteHelpUpdate;
    }
    void OnDestroy()
    {
        SmartfoxManager.onHelpUpdate -= RemoteHelpUpdate;
    }
    public void RemoteHelpUpdate(int active)
    {
        // Only 1 opens the panel; every other value closes it.
        helpPanel.SetActive(active==1);
    }
    public void OnClose()
    {
        helpPanel.SetActive(false);
        SendHelpState();
    }
    public void OnOpen()
    {
        // Toggles rather than opens, so a second press closes the panel.
        helpPanel.SetActive(!helpPanel.activeSelf);
        SendHelpState();
    }
    void SendHelpState()
    {
        SmartfoxManager.instance.SendHelpState(helpPanel.activeSelf? 1:0 );
    }
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.H))
        {
            helpPanel.SetActive(!helpPanel.activeSelf);
            SendHelpState();
        }
    }

}
