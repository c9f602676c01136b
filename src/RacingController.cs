/*
 * Keeps the drone's four shield levels, on a scale from 0 to 1, in the shared DroneMissionState,
 * keeps their fill bars in step, and ends the mission. On the main pilot, Update raises each
 * shield by 0.01 per auto-repair interval and broadcasts all four levels as a "DroneState" public
 * message, which other clients apply in UpdateRemoteShield. Damage, power-ups and remote updates
 * all pass through checkAlarm, which warns and disables commands while any shield is below 0.1 in
 * mission mode. The mission ends once, guarded by isEndMission. SendMissionComplete on the main
 * pilot shows the results, sends "emission" to the room and sends an end-of-mission extension
 * request; MissionCompleteRemote shows results from the same keys.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using TMPro;
using UnityEngine;


public class RacingController : MonoBehaviour
{

    [SerializeField]
    private PowerUpCollect sheildFrontCollect;
    [SerializeField]
    private PowerUpCollect sheildBackCollect;
    [SerializeField]
    private PowerUpCollect sheildLeftCollect;
    [SerializeField]
    private PowerUpCollect sheildRightCollect;
    [SerializeField]
    private AudioClip alarmClip;

    /// <summary>
    /// Reference taken from GameStateManager in Start. Every shield and ring change in this class
    /// writes into that shared object.
    /// </summary>
    DroneMissionState droneMissionState;
    /// <summary>
    /// Time.time of the last repair tick. Because it starts at 0, the first tick fires once
    /// Time.time passes the auto-repair interval.
    /// </summary>
    float sheilRepairTime = 0;
    /// <summary>
    /// Static flag written only by checkAlarm. It is true while any shield is below 0.1 during an
    /// active mission-mode flight.
    /// </summary>
    public static bool isSheildDamaged = false;
    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one other code reaches.
    /// </summary>
    public static RacingController instance;

    /// <summary>
    /// Time.time of the last alarm. It limits the sound and the warning to one every 5 seconds.
    /// </summary>
    float checkShiledTime;
    /// <summary>
    /// Set by whichever end path runs first, so results and end messages are produced at most once
    /// per instance.
    /// </summary>
    public bool isEndMission=false;
    /// <summary>
    /// Ensures the race-completed warnings are queued only once, even while the completion
    /// condition stays true for many frames.
    /// </summary>
    private bool isRaceCompleteWarned = false;
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Subscribes to remote shield and ring updates, then shows the stored shield levels on the
    /// fill bars.
    /// </summary>
    void Start()
    {

        SmartfoxManager.instance.updateDroneState += UpdateRemoteShield;
        SmartfoxManager.OnRingPassed += RingCollectedRemote;

        droneMissionState = GameStateManager.instace.droneMissionState;

        sheildFrontCollect.UpdateFill(droneMissionState.shieldFrontValue);
        sheildBackCollect.UpdateFill (droneMissionState.shieldBackValue);
        sheildLeftCollect.UpdateFill (droneMissionState.shieldLeftValue);
        sheildRightCollect.UpdateFill(droneMissionState.shieldRightValue);

        // Session timeouts route into OnTimeOut, which can end the mission with status 2.
        EventManager.Instance.AddListener<SessionTimeOutEvent>(OnTimeOut);
      
    }

    void OnDestroy()
    {
        SmartfoxManager.instance.updateDroneState -= UpdateRemoteShield;
        SmartfoxManager.OnRingPassed -= RingCollectedRemote;
    }

    void Update()
    {
        // The ring check runs only while airborne and only in mission or collection mode.
        if(SmartfoxManager.instance.isTakeOff)
        {
            if (GameStateManager.gameMode == GameStateManager.MissionMode || GameStateManager.gameMode==GameStateManager.CollectionMode)
            {
                // Warned once: SendMissionComplete ends the mission only on the main pilot, so on
                // other clients isMissionCompleted stays false until the "emission" message.
                if (droneMissionState.RingsCollected >= ClientARObjectManager.instance.totalRingCount && !DroneSettings.freeFlight && !GameStateManager.instace.isMissionCompleted && !isRaceCompleteWarned)
                {
                    isRaceCompleteWarned = true;
                    WarningMessages.Instance.AddMessage(DroneMessage.RaceCompleted);
                    WarningMessages.Instance.AddMessage(DroneMessage.ReturningToBase);
                    SendMissionComplete(1);
                }
            }
        }
        // Runs on every client, but only the main pilot repairs. For example, with a 2-second
        // interval a shield at 0.95 reaches 1 after five ticks, about 10 seconds. A step that
        // overshoots, such as 0.995 to 1.005, is clamped back to 1.
        if(Time.time - sheilRepairTime > DroneSettings.auto_repair_shields_seconds)
        {
            sheilRepairTime = Time.time;
            if (DroneSettings.isMainPilot)
            {
                // Stays false when all four shields are already full, so full shields produce no
                // network traffic.
                bool isSend = false;
                if (droneMissionState.shieldFrontValue < 1)
                {
                    isSend = true;
                    droneMissionState.shieldFrontValue += 0.01f;
                    if (droneMissionState.shieldFrontValue > 1)
                    {
                        droneMissionState.shieldFrontValue = 1;
                    }
                    sheildFrontCollect.UpdateFill(droneMissionState.shieldFrontValue);
                }
                if (droneMissionState.shieldBackValue < 1)
                {
                    isSend = true;
                    droneMissionState.shieldBackValue += 0.01f;
                    if (droneMissionState.shieldBackValue > 1)
                    {
                        droneMissionState.shieldBackValue = 1;
                    }
                    sheildBackCollect.UpdateFill(droneMissionState.shieldBackValue);
                }
                if (droneMissionState.shieldLeftValue < 1)
                {
                    isSend = true;
                    droneMissionState.shieldLeftValue += 0.01f;
                    if (droneMissionState.shieldLeftValue > 1)
                    {
                        droneMissionState.shieldLeftValue = 1;
                    }
                    sheildLeftCollect.UpdateFill(droneMissionState.shieldLeftValue);
                }
                if (droneMissionState.shieldRightValue < 1)
                {
                    isSend = true;
                    droneMissionState.shieldRightValue += 0.01f;
                    if (droneMissionState.shieldRightValue > 1)
                    {
                        droneMissionState.shieldRightValue = 1;
                    }
                    sheildRightCollect.UpdateFill(droneMissionState.shieldRightValue);
                }

                if (isSend)
                {
                    // The alarm is evaluated on the repaired values before they are broadcast.
                    checkAlarm();

                    ISFSObject sfso = new SFSObject();
                    sfso.PutDouble("fs", droneMissionState.shieldFrontValue);
                    sfso.PutDouble("bs", droneMissionState.shieldBackValue);
                    sfso.PutDouble("ls", droneMissionState.shieldLeftValue);
                    sfso.PutDouble("rs", droneMissionState.shieldRightValue);
                    // Sends the same "fs", "bs", "ls" and "rs" keys that UpdateRemoteShield reads.
                    SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("DroneState", sfso));
                }
            }
        }
    }

    /// <summary>
    /// Observers and clients that have not taken off ignore the timeout. SendMissionComplete also
    /// returns unless this client is the main pilot.
    /// </summary>
    void OnTimeOut(IEvent event1)
    {
        if(!DroneSettings.isObserver && SmartfoxManager.instance.isTakeOff)
        {
            SendMissionComplete(2);
        }
    }
    /// <summary>
    /// Only local state and the bars change. Nothing is sent and checkAlarm is not run, so the
    /// alarm state is next updated on the next shield change.
    /// </summary>
    public void RestoreShields()
    {
        droneMissionState.shieldFrontValue = 1;
        droneMissionState.shieldBackValue = 1;
        droneMissionState.shieldLeftValue = 1;
        droneMissionState.shieldRightValue = 1;
        sheildFrontCollect.UpdateFill(droneMissionState.shieldFrontValue);
        sheildBackCollect.UpdateFill(droneMissionState.shieldBackValue);
        sheildLeftCollect.UpdateFill(droneMissionState.shieldLeftValue);
        sheildRightCollect.UpdateFill(droneMissionState.shieldRightValue);
    }

    /// <summary>
    /// The side names are "front", "back", "left" and "right", and each level is clamped at 0. For
    /// example, 0.08 minus 0.1 becomes 0. Any other name changes no shield, but checkAlarm still
    /// runs and the main pilot still broadcasts.
    /// </summary>
    public void UpdateShield(string sheildName, float damage)
    {
        if(sheildName == "front")
        {
            droneMissionState.shieldFrontValue -= damage;
            if (droneMissionState.shieldFrontValue < 0)
            {
                droneMissionState.shieldFrontValue = 0;
            }
            sheildFrontCollect.UpdateFill(droneMissionState.shieldFrontValue);
        }
        else if (sheildName == "back")
        {
            droneMissionState.shieldBackValue -= damage;
            if (droneMissionState.shieldBackValue < 0)
            {
                droneMissionState.shieldBackValue = 0;
            }
            sheildBackCollect.UpdateFill(droneMissionState.shieldBackValue);
        }
        else if (sheildName == "left")
        {
            droneMissionState.shieldLeftValue -= damage;
            if (droneMissionState.shieldLeftValue < 0)
            {
                droneMissionState.shieldLeftValue = 0;
            }
            sheildLeftCollect.UpdateFill(droneMissionState.shieldLeftValue);
        }
        else if (sheildName == "right")
        {
            droneMissionState.shieldRightValue -= damage;
            if (droneMissionState.shieldRightValue < 0)
            {
                droneMissionState.shieldRightValue = 0;
            }
            sheildRightCollect.UpdateFill(droneMissionState.shieldRightValue);
        }

        checkAlarm();
        // Only the main pilot broadcasts damage; on other clients the change stays local.
        if (DroneSettings.isMainPilot)
        {
            ISFSObject sfso = new SFSObject();
            sfso.PutDouble("fs", droneMissionState.shieldFrontValue);
            sfso.PutDouble("bs", droneMissionState.shieldBackValue);
            sfso.PutDouble("ls", droneMissionState.shieldLeftValue);
            sfso.PutDouble("rs", droneMissionState.shieldRightValue);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("DroneState", sfso));
        }
    }

    /// <summary>
    /// Overwrites all four levels with the received doubles, without clamping, then redraws the
    /// bars and rechecks the alarm.
    /// </summary>
    public void UpdateRemoteShield(ISFSObject sfso)
    {
        droneMissionState.shieldFrontValue = (float) sfso.GetDouble("fs");
        droneMissionState.shieldBackValue = (float)sfso.GetDouble("bs");
        droneMissionState.shieldLeftValue = (float)sfso.GetDouble("ls");
        droneMissionState.shieldRightValue = (float)sfso.GetDouble("rs");
        sheildFrontCollect.UpdateFill(droneMissionState.shieldFrontValue);
        sheildBackCollect.UpdateFill(droneMissionState.shieldBackValue);
        sheildLeftCollect.UpdateFill(droneMissionState.shieldLeftValue);
        sheildRightCollect.UpdateFill(droneMissionState.shieldRightValue);

        checkAlarm();
    }

    void checkAlarm()
    {
        // No alarm after completion or before takeoff, and none outside mission mode. In these
        // cases the flag and the command state are left as they were.
        if(GameStateManager.instace.isMissionCompleted || !SmartfoxManager.instance.isTakeOff)
        {
            return;
        }
        if(GameStateManager.gameMode != GameStateManager.MissionMode)
        {
            return;
        }
        // Any single shield below 0.1 triggers this branch. For example, levels of 0.5, 0.5, 0.5
        // and 0.09 raise the alarm.
        if(droneMissionState.shieldFrontValue < 0.1f || droneMissionState.shieldBackValue < 0.1f || droneMissionState.shieldLeftValue < 0.1f || droneMissionState.shieldRightValue < 0.1f)
        {
            // The sound and the warning are throttled to one every 5 seconds, but the flag and the
            // disabling dispatch run on every call.
            if (Time.time - checkShiledTime > 5)
            {
                SoundManager.instance.PlayMusic(alarmClip);
                WarningMessages.Instance.AddMessage(DroneMessage.CheckShields);
                checkShiledTime = Time.time;
            }
            isSheildDamaged = true;
            EventManager.Instance.Dispatch<CommandsStatus>(new CommandsStatus
            {
                isEnabled = false
            });
        }
        else
        {
            // Stops music on every call where all shields are healthy. Commands are re-enabled
            // only as far as SmartfoxManager's isControlsEnabled allows.
            SoundManager.instance.StopMusic();
            isSheildDamaged = false;            
            EventManager.Instance.Dispatch<CommandsStatus>(new CommandsStatus
            {
                isEnabled = SmartfoxManager.instance.isControlsEnabled
            });            
        }
    }

    /// <summary>
    /// Each shield power-up adds 0.05 to its side, capped at 1. For example, 0.97 becomes 1.02,
    /// which is capped to 1. Other power-up types change nothing, and nothing is broadcast here.
    /// </summary>
    public void UpdatePowerUp(PowerUpType powerType)
    {
        if(powerType == PowerUpType.SheildFront)
        {
            droneMissionState.shieldFrontValue += 0.05f;
            if(droneMissionState.shieldFrontValue > 1)
            {
                droneMissionState.shieldFrontValue = 1;
            }
            sheildFrontCollect.UpdateFill(droneMissionState.shieldFrontValue);
            checkAlarm();
        }
        else if (powerType == PowerUpType.SheildBack)
        {
            droneMissionState.shieldBackValue += 0.05f;
            if (droneMissionState.shieldBackValue > 1)
            {
                droneMissionState.shieldBackValue = 1;
            }
            sheildBackCollect.UpdateFill(droneMissionState.shieldBackValue);
            checkAlarm();
        }
        else if (powerType == PowerUpType.SheildLeft)
        {
            droneMissionState.shieldLeftValue += 0.05f;
            if (droneMissionState.shieldLeftValue > 1)
            {
                droneMissionState.shieldLeftValue = 1;
            }
            sheildLeftCollect.UpdateFill(droneMissionState.shieldLeftValue);
            checkAlarm();
        }
        else if (powerType == PowerUpType.SheildRight)
        {
            droneMissionState.shieldRightValue += 0.05f;
            if (droneMissionState.shieldRightValue > 1)
            {
                droneMissionState.shieldRightValue = 1;
            }
            sheildRightCollect.UpdateFill(droneMissionState.shieldRightValue);
            checkAlarm();
        }
    }

    /// <summary>
    /// Only moves the count forward, so a stale or repeated count is ignored. CollecRemote runs
    /// only on the ring returned for RingsCollected - 1. When the count jumps from 3 to 5, that is
    /// GetRing(4); GetRing(3) is never called.
    /// </summary>
    public void RingCollectedRemote(int RingsCollected)
    {
        if (droneMissionState.RingsCollected < RingsCollected)
        {
            Collectable r = ClientARObjectManager.instance.GetRing(RingsCollected - 1);
            if(r!=null)
            {
                r.CollecRemote();
            }
            
            droneMissionState.RingsCollected = RingsCollected;
        }
    }
    /// <summary>
    /// Sets the count directly from sequence. Only the main pilot reports the pass, stamped with
    /// TimeDisplay.serverTimer.
    /// </summary>
    public void RingCollected(int id, int sequence)
    {
        
        droneMissionState.RingsCollected = sequence;
        if (DroneSettings.isMainPilot)
        {
            SmartfoxManager.instance.sendRingPassTime(TimeDisplay.serverTimer, sequence);
        }
    }

    /// <summary>
    /// The results panel is filled only if a RaceEndResults instance exists. MissionEnd runs either
    /// way.
    /// </summary>
    public void MissionCompleteRemote(ISFSObject sfso)
    {
        if(isEndMission)
        {
            return;
        }
        isEndMission = true;
        if (RaceEndResults.Instance != null)
        {
            int status = sfso.GetInt("status");
            // For example, 125 seconds gives 2 minutes and 5 seconds, which the "{0:0}:{1:00}"
            // format shows as "2:05".
            int missionTime = sfso.GetInt("missionTime");  // Total time in seconds
            int minutes = missionTime / 60;          // Calculate minutes
            int seconds = missionTime % 60;          // Calculate remaining seconds

            RaceEndResults r = RaceEndResults.Instance;
            // Status 1 shows completed. Any other value shows the timeout text.
            r.status.text = status == 1 ? "COMPLETED" : "FAILED - TIMEOUT";
            r.time.text = string.Format("{0:0}:{1:00}", minutes, seconds);
            r.shieldScore.text = sfso.GetInt("shieldScore").ToString() ?? "";
            r.attackScore.text = sfso.GetInt("defenceDes").ToString() + "/" + sfso.GetInt("defenceCount").ToString();
            r.positionText.text = DroneManager.dronePos.ToString() + "/" + DroneManager.totalDrones.ToString();
            r.gameObject.SetActive(true);
        }
        SoundManager.instance.StopMusic();
        GameStateManager.instace.MissionEnd();
    }

    /// <summary>
    /// Status 1 comes from Update when all rings are collected, and status 2 comes from OnTimeOut.
    /// isEndMission is checked first, and it is set only on the main pilot.
    /// </summary>
    public void SendMissionComplete(int status)
    {
        if (isEndMission)
        {
            return;
        }
        if(!DroneSettings.isMainPilot)
        {
            return;
        }
        isEndMission = true;
        Debug.Log("SendMissionComplete " + status);

        // Sum of the four levels times 100, truncated, so it ranges from 0 to 400. For example,
        // levels of 1, 0.5, 0.75 and 0.25 sum to 2.5, which gives 250.
        int shieldScore = (int)((droneMissionState.shieldFrontValue + droneMissionState.shieldBackValue + droneMissionState.shieldLeftValue + droneMissionState.shieldRightValue) * 100);
        int missionTime = 0;
        if(DroneSettings.missionData != null)
        {
            // For example, a limit of 600 and a serverTimer of 475 give 125. The cap keeps the
            // value at or below the limit.
            missionTime = DroneSettings.missionData.missionTimeLimit - TimeDisplay.serverTimer;
            if(missionTime > DroneSettings.missionData.missionTimeLimit)
            {
                missionTime = DroneSettings.missionData.missionTimeLimit;
            }
        }
        int minutes  = missionTime / 60;          // Calculate minutes
        int seconds = missionTime % 60;          // Calculate remaining seconds

        // The results panel is skipped in free flight and tourism modes.
        if (GameStateManager.gameMode != GameStateManager.FreeFlightMode && GameStateManager.gameMode != GameStateManager.TourismMode && RaceEndResults.Instance != null)
        {
            RaceEndResults r = RaceEndResults.Instance;
            r.status.text = status == 1 ? "COMPLETED" : "FAILED - TIMEOUT";
            r.time.text = string.Format("{0:0}:{1:00}", minutes, seconds);
            r.shieldScore.text = shieldScore.ToString() ?? "";
            r.attackScore.text = ClientARObjectManager.instance.defenceObjectsDestroyed.ToString() + "/" + ClientARObjectManager.instance.totalDefenceCount.ToString();
            r.positionText.text = DroneManager.dronePos.ToString() + "/" + DroneManager.totalDrones.ToString();
            r.gameObject.SetActive(true);
        }
        SoundManager.instance.StopMusic();
        GameStateManager.instace.MissionEnd();        
        ISFSObject sfso = new SFSObject();
        sfso.PutInt("status", status);
        sfso.PutInt("missionTime", missionTime);
        sfso.PutInt("shieldScore", shieldScore);
        sfso.PutInt("defenceDes", ClientARObjectManager.instance.defenceObjectsDestroyed);
        sfso.PutInt("defenceCount", ClientARObjectManager.instance.totalDefenceCount);
        // Carries the same keys that MissionCompleteRemote reads, so other clients can show
        // matching results.
        SmartfoxManager.instance.SendPublicMessage("emission",sfso);

        ISFSObject sfso2 = new SFSObject();

        sfso2.PutInt("mID", DroneSettings.missionData.missionId);
        sfso2.PutInt("lID", 1);
        sfso2.PutInt("mSc", status);
        sfso2.PutInt("dur", missionTime);
        sfso2.PutInt("sco", shieldScore);
        sfso2.PutInt("ssc", shieldScore);
        sfso2.PutInt("sfr", 31);
        sfso2.PutInt("ode", 4);
        // In collection mode the item total counts both rings and disks, while the collected count
        // is the ring count.
        if (GameStateManager.gameMode == GameStateManager.CollectionMode) {
            sfso2.PutInt("ict", ClientARObjectManager.instance.totalRingCount + ClientARObjectManager.instance.totalDiskCount);	
            sfso2.PutInt("ic", droneMissionState.RingsCollected);
        }
        // Builds one entry per tracked drone. rings_collected takes the drone's sequence only when
        // its id is -1; every other entry gets 0.
        if (GameStateManager.gameMode == GameStateManager.MissionMode)
        {
            List<RemoteDroneData> dronesList = GameStateManager.instace.droneManager.dronesList;
            ISFSArray pilots = new SFSArray();
            for (int i = 0; i< dronesList.Count;i++)
            {
                ISFSObject pilot = new SFSObject();
                pilot.PutInt("id", dronesList[i].id);
                pilot.PutUtfString("pilot_name", dronesList[i].name);
                if (dronesList[i].id == -1)
                {
                    pilot.PutInt("rings_collected", dronesList[i].sequence);
                }
                else
                {
                    pilot.PutInt("rings_collected", 0);
                }
                
                pilots.AddSFSObject(pilot);
            }
            sfso2.PutSFSArray("pilots", pilots);
        }
        // The ARS and WMI arrays each hold one entry filled with -1.
        ISFSArray arSensedObjects = new SFSArray();
        ISFSObject arSensedObjectItem = new SFSObject();
        arSensedObjectItem.PutInt("aOID", -1);            
        arSensedObjectItem.PutInt("aOSt", -1);        
        arSensedObjects.AddSFSObject(arSensedObjectItem);
        sfso2.PutSFSArray("ARS", arSensedObjects);

        ISFSArray wmSensedObjects = new SFSArray();
        ISFSObject wmSensedObjectItem = new SFSObject();
        wmSensedObjectItem.PutInt("wID", -1);
        wmSensedObjectItem.PutInt("wBC", -1);
        wmSensedObjectItem.PutInt("wRC", -1);
        wmSensedObjects.AddSFSObject(wmSensedObjectItem);
        sfso2.PutSFSArray("WMI", wmSensedObjects);

        ISFSObject droneDataObject = new SFSObject();

        // Each shield is sent as a truncated percentage. For example, 0.756 becomes 75.
        droneDataObject.PutInt("sFD", (int)(droneMissionState.shieldFrontValue*100));
        droneDataObject.PutInt("sBD", (int)(droneMissionState.shieldBackValue *100));
        droneDataObject.PutInt("sLD", (int)(droneMissionState.shieldLeftValue *100));
        droneDataObject.PutInt("sRD", (int)(droneMissionState.shieldRightValue *100));
        sfso2.PutSFSObject("DRS", droneDataObject);

        ISFSArray piFeedback = new SFSArray();
        ISFSObject arPilotFeedbackData = new SFSObject();

        arPilotFeedbackData.PutInt("cod", DroneSettings.passcode);
        // Always 0 here, because the method has already returned on clients that are not the main
        // pilot.
        arPilotFeedbackData.PutInt("iRS", DroneSettings.isMainPilot ? 0 : 1);
        arPilotFeedbackData.PutInt("wID", -1);
        arPilotFeedbackData.PutInt("sho", -1);
        arPilotFeedbackData.PutInt("aOi", -1);
        arPilotFeedbackData.PutInt("aOD", -1);
        piFeedback.AddSFSObject(arPilotFeedbackData);
        sfso2.PutSFSArray("PFD", piFeedback);

        SmartfoxManager.instance.SendExtentionResponce("$Unity.endofmission", sfso2, false);
       
        Debug.Log("end of the mission");
    }

}
