/*
 * Shows the server time pushed through SmartfoxManager.instance.updateTime as minutes and seconds,
 * and the mission time left against DroneSettings.missionData.missionTimeLimit.
 */
using UnityEngine;
using UnityEngine.UI;
using DroneVR.Events;

public class TimeDisplay : MonoBehaviour
{
    [SerializeField] Text timeText;
    [SerializeField] Text missiontimeText;

    public static int serverTimer = 0;

    private void Start()
    {
        SmartfoxManager.instance.updateTime += UpdateTime;
    }

    private void OnDestroy()
    {
        SmartfoxManager.instance.updateTime -= UpdateTime;
    }

    public void UpdateTime(int time)
    {
        // A time of 125 gives "2:05". The time is also kept in the static serverTimer.
        int m = time / 60;
        int s = time % 60;
        timeText.text = string.Format("{0:0}:{1:00}", m, s);

        serverTimer = time;
        float missionTimer = DroneSettings.missionData.missionTimeLimit - serverTimer;
        m = (int)missionTimer / 60;
        s = (int)missionTimer % 60;
        missiontimeText.text = string.Format("{0:0}:{1:00}", m, s);
        // Outside replay rooms, a time of zero or less dispatches SessionTimeOutEvent on every
        // such update.
        if (!DroneSettings.isReplayRoom && time <= 0)
        {
            EventManager.Instance.Dispatch(new SessionTimeOutEvent());
        }
    }
}
