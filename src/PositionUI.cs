/*
 * Shows the local drone's race position over the entry count, only in mission mode. In other modes
 * the object deactivates itself without subscribing, and OnDestroy checks the same mode before
 * unsubscribing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PositionUI : MonoBehaviour
{
    public Text positionText;
    // Start is called before the first frame update
    void Start()
    {
        if(GameStateManager.gameMode!=GameStateManager.MissionMode)
        {
            this.gameObject.SetActive(false);
            return;
        }
        DroneManager.PositionUpdate += OnPositionChanged;
    }

    private void OnDestroy()
    {
        if (GameStateManager.gameMode == GameStateManager.MissionMode)
        {
            DroneManager.PositionUpdate -= OnPositionChanged;
        }
    }

    public void OnPositionChanged(int pos, int Count)
    {
        // For rank 2 of 5, the text is "2/" followed by 5 in rich-text size 30.
        positionText.text = pos.ToString() + "/<size=30>" + Count.ToString()+"</size>";
    }
}
