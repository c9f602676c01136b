/*
 * Runs the cockpit side of a drone session: it picks the local and remote seats, switches each
 * cockpit screen between slices of a shared video texture and a live-comments panel, and animates
 * the other user's joysticks from network input. Video choices flow from switchVideoPart or the
 * remote/left change callbacks into switchVideo, which shifts the screen material's UV offsets
 * using the videoParts table. A part index equal to DroneSettings.videoStremParts means the
 * comments panel is shown instead of video. Remote stick input arrives as an SFS object or as a
 * command string, is scaled into the j*Target fields, and lights or dims the seat's joystick
 * glows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class DroneModelManager : MonoBehaviour
{
    public bool observer2d;
    public GameObject SwitchVideoPartObject;
	public Text giveControlText;
  
    /// <summary>
    /// Assigned in both Awake and Start, so other scripts reach the last manager that woke through
    /// this static.
    /// </summary>
    public static DroneModelManager instance;

    public DroneSeat drone1Seat1;

    public Transform screenTrans;
    public Transform screen2Trans;
    public MeshRenderer twosearRenderer;

    public GameObject liveCommnentsLeft;
    public GameObject liveCommnentsRight;

    public GameObject endMessageObject;
    public Text messageTextLeft;
    public Text messageTextRight;

    /// <summary>
    /// Four (u, v) offset pairs read as videoParts[part*2] and videoParts[part*2+1]: part 0 gives
    /// (0, 0), part 1 gives (0, .5), part 2 gives (.5, .5) and part 3 gives (.5, 0), so only parts
    /// 0 to 3 index inside the table.
    /// </summary>
    float[] videoParts = { 0, 0, 0, .5f, .5f, .5f, .5f, 0 };

    /// <summary>
    /// Countdown state for the end-of-flight message; SetEndMessage starts it at 10 seconds and
    /// Update runs it down.
    /// </summary>
    bool isEndFlightEnable = false;
    float endFlightTime = 0;

    /// <summary>
    /// currentSeat is the local user's seat and opponentSeat the other user's; Start fills both
    /// from the cockpit data, and command-string input only animates opponentSeat's glows.
    /// </summary>
    public DroneSeat currentSeat;
    public DroneSeat opponentSeat;

    public float j1h;
    public float j1v;
    public float j2h;
    public float j2v;

    /// <summary>
    /// Latest remote stick targets: stick 1 takes yaw (h) and roll (v), stick 2 pitch (h) and gaz
    /// (v) in the SFS path, and the er/ea and es/em codes in the command-string path.
    /// </summary>
    public float j1hTarget;
    public float j1vTarget;
    public float j2hTarget;
    public float j2vTarget;

    /// <summary>
    /// Records which stick last moved outside the 0.1 dead zone; stick 2 is checked after stick 1,
    /// so when both move it ends up false.
    /// </summary>
    private bool joystickOneEnabled = true;

    private bool isControlGiven = false;

    public ButtonToggle controlToggle;

    public ButtonToggleList buttonVideoLeft;
    public ButtonToggleList buttonVideoRight;

    /// <summary>
    /// Last command string and seconds since the last remote input; each input resets time to 0 and
    /// Update clears the string once time passes 1 second.
    /// </summary>
    public string curentCommond = "";
    public float time = 0;

    public GameObject observerPath;
    public GameObject followerObject;


    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        instance = this;
        // Seats come from the cockpit data first; the single-seat branch below then overrides
        // currentSeat, so this order matters.
        UpdateSeats(CockpitLoader.currentCockpitData);

        if (!DroneSettings.twoseat)
        {
            currentSeat = drone1Seat1;
            if (screenTrans != null)
            {
                screenTrans.position = new Vector3(0, .5198f, .803f);
            }
        }


        // With more than one stream part, the right screen starts on part 1.
        if(DroneSettings.videoStremParts > 1)
        {
            switchVideoPartRight(1);
        }
    }

    public void UpdateSeats(CockpitData cockpitData)
    {
        currentSeat = cockpitData.seatLeft;
        opponentSeat = cockpitData.seatRight;

    }


    /// <summary>
    /// Cycles the local part through 0..videoStremParts, where the last value selects the comments
    /// panel; with videoStremParts = 1 it alternates 0 (video) and 1 (comments). The main pilot's
    /// choice lands on the left screen, anyone else's on the right.
    /// </summary>
    public void switchVideoPart()
    {
        DroneSettings.localUserVideoPart = (DroneSettings.localUserVideoPart + 1) % (DroneSettings.videoStremParts + 1);
        if (DroneSettings.isMainPilot)
        {
            this.switchVideoPartLeft(DroneSettings.localUserVideoPart);
        }
        else
        {
            this.switchVideoPartRight(DroneSettings.localUserVideoPart);
        }
    }



    /// <summary>
    /// A part at or beyond videoStremParts hides the left screen and shows the left comments panel;
    /// a lower part shows the screen and moves its UV offsets.
    /// </summary>
    public void switchVideoPartLeft(int part)
    {
        if (part >= DroneSettings.videoStremParts)
        {
            liveCommnentsLeft.SetActive(true);
            screenTrans.gameObject.SetActive(false);
        }
        else
        {
            screenTrans.gameObject.SetActive(true);
            liveCommnentsLeft.SetActive(false);
            switchVideo(part, screenTrans);
        }
    }


    /// <summary>
    /// Same as the left variant for the right screen, except the video branch does nothing when
    /// screen2Trans is unset.
    /// </summary>
    public void switchVideoPartRight(int part)
    {
        if (part >= DroneSettings.videoStremParts)
        {
            liveCommnentsRight.SetActive(true);
            screen2Trans.gameObject.SetActive(false);
        }
        else
        {
            if (screen2Trans != null)
            {
                screen2Trans.gameObject.SetActive(true);
                liveCommnentsRight.SetActive(false);
                switchVideo(part, screen2Trans);
            }
        }
    }

    /// <summary>
    /// Applies one videoParts pair to the material's _addu and _addv properties; for part 2 both
    /// become .5.
    /// </summary>
    void switchVideo(int part, Transform screen)
    {
        var mat = screen.GetComponent<MeshRenderer>().material;
        float v = videoParts[part * 2];
        float v1 = videoParts[part * 2 + 1];
        mat.SetFloat("_addu", v);
        mat.SetFloat("_addv", v1);
    }

    /// <summary>
    /// Coroutine that eases both offsets from their current material values to the target pair over
    /// about one second of frame time; Mathf.Lerp clamps t, so the final frame lands on the target
    /// even when t passes 1.
    /// </summary>
    IEnumerator switchVideoAnim(int part, Transform screen)
    {
        var mat = screen.GetComponent<MeshRenderer>().material;
        float start = mat.GetFloat("_addu");
        float end = videoParts[part * 2];

        float startV = mat.GetFloat("_addv");
        float endV = videoParts[part * 2 + 1];

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime;
            float v = Mathf.Lerp(start, end, t);
            mat.SetFloat("_addu", v);

            v = Mathf.Lerp(startV, endV, t);
            mat.SetFloat("_addv", v);
            yield return null;
        }

    }

    /// <summary>
    /// Stores the other user's choice and always shows their video on screen2Trans; the comments
    /// panel toggled is the right one for the main pilot and the left one otherwise.
    /// </summary>
    public void OnRemoteVideoChanged(int part)
    {
        DroneSettings.remoteUserVideoPart = part;
        if (part >= DroneSettings.videoStremParts)
        {
            if (DroneSettings.isMainPilot)
            {
                this.liveCommnentsRight.SetActive(true);
            }
            else
            {
                this.liveCommnentsLeft.SetActive(true);
            }
            this.screen2Trans.gameObject.SetActive(false);
            return;
        }
        this.screen2Trans.gameObject.SetActive(true);
        if (DroneSettings.isMainPilot)
        {
            this.liveCommnentsRight.SetActive(false);
        }
        else
        {
            this.liveCommnentsLeft.SetActive(false);
        }
        this.switchVideo(DroneSettings.remoteUserVideoPart, this.screen2Trans);
    }

    /// <summary>
    /// Counterpart for screenTrans: the main pilot toggles the left comments panel, anyone else the
    /// right one.
    /// </summary>
    public void OnLeftVideoChanged(int part)
    {
        if (part >= DroneSettings.videoStremParts)
        {
            if (DroneSettings.isMainPilot)
            {
                this.liveCommnentsLeft.SetActive(true);
            }
            else
            {
                this.liveCommnentsRight.SetActive(true);
            }
            this.screenTrans.gameObject.SetActive(false);
            return;
        }

        this.screenTrans.gameObject.SetActive(true);
        if (DroneSettings.isMainPilot)
        {
            this.liveCommnentsLeft.SetActive(false);
        }
        else
        {
            this.liveCommnentsRight.SetActive(false);
        }
        this.switchVideo(part, this.screenTrans);
    }




    /// <summary>
    /// Shows the panel and arms Update's countdown; the text is written each frame by Update, not
    /// here.
    /// </summary>
    public void SetEndMessage()
    {
        endMessageObject.SetActive(true);
        isEndFlightEnable = true;
        endFlightTime = 10;
    }

    /// <summary>
    /// Writes msg to both texts and disables the InputCotrol component, blocking local input until
    /// DisableWaitMessage re-enables it.
    /// </summary>
    public void SetWaitMessage(string msg)
    {
        endMessageObject.SetActive(true);
        messageTextRight.text = messageTextLeft.text = msg;
        InputCotrol.instance.enabled = false;
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so the file name assignment that follows still
    /// reaches the live component.
    /// </summary>
    public void DisableWaitMessage()
    {
        endMessageObject.SetActive(false);
        InputCotrol.instance.enabled = true;
        if (DroneSettings.videoPlayer != null)
        {
            Destroy(DroneSettings.videoPlayer.gameObject);
            DroneSettings.videoPlayer.m_strFileName = DroneSettings.videourl;
        }
    }


    void Update()
    {
        if (isEndFlightEnable)
        {
            endFlightTime -= Time.deltaTime;
            // The cast truncates, so 9.7 seconds left shows as 9; the panel hides on the frame the
            // time drops below 0.
            messageTextLeft.text =
                messageTextRight.text = "Flight Completed \n Session will end in " + ((int)endFlightTime).ToString() + " seconds.";
            if (endFlightTime < 0)
            {
                isEndFlightEnable = false;
                endMessageObject.SetActive(false);
            }
        }




        // The command timeout below runs only in two-seat sessions and not for gunners.
        if (!DroneSettings.twoseat)
        {
            return;
        }

        if (DroneSettings.isGunner)
        {
            return;
        }


        time += Time.deltaTime;
        if(time > 1)
        {
            time = 0;
            curentCommond = "";
        }
    }


    /// <summary>
    /// Reads integer yaw, roll, pitch and gaz and divides by 100, negating roll and gaz; yaw 50 and
    /// roll 20 give j1hTarget 0.5 and j1vTarget -0.2. isLeft picks currentSeat, otherwise
    /// opponentSeat receives the targets and glow state.
    /// </summary>
    public void AnimateRemoteUserJoystics(ISFSObject sfso, bool isLeft)
    {
        time = 0;
        joystickTimeStamp = Time.time;

        DroneSeat seat = isLeft ? currentSeat : opponentSeat;


        j1hTarget = sfso.GetInt("yaw") / 100f;
        j1vTarget = -sfso.GetInt("roll") / 100f;
        // Dead zone: when both axes of a stick are within 0.1 its glow object is hidden with rim
        // power 3; otherwise the glow shows with rim power 1.
        if (Mathf.Abs(j1vTarget) <= .1f && Mathf.Abs(j1hTarget) <= .1f)
        {
            seat.joystick1Glow.SetActive(false);
            seat.GlowJoystic1(3);
        }
        else
        {
            seat.joystick1Glow.SetActive(true);


            joystickOneEnabled = true;
            seat.GlowJoystic1(1);
        }

        j2hTarget = sfso.GetInt("pitch") / 100f;
        j2vTarget = -sfso.GetInt("gaz") / 100f;

        // SetTargets takes each stick's vertical value before its horizontal one.
        seat.SetTargets(j1vTarget, j1hTarget, j2vTarget, j2hTarget);
        if (Mathf.Abs(j2vTarget) <= .1f && Mathf.Abs(j2hTarget) <= .1f)
        {
            seat.joystick2Glow.SetActive(false);
            seat.GlowJoystic2(3);
        }
        else
        {
            seat.joystick2Glow.SetActive(true);
            seat.GlowJoystic2(1);
            joystickOneEnabled = false;
        }
    }

    float joystickTimeStamp = 0;
    /// <summary>
    /// Splits on both ';' and ':' and reads name/value pairs, so 'er1:5;ea0:0' yields er1 with 0.5,
    /// then ea0 with 0. An unpaired trailing item is skipped by the loop bound, and an unparseable
    /// value becomes 0 because TryParse overwrites the initial 1 on failure. Only the j*Target
    /// fields and opponentSeat's glows change here; no seat targets are set.
    /// </summary>
    public void AnimateRemoteUserJoystics(string cmd, bool isLeft)
    {
        curentCommond = cmd;
        time = 0;
        joystickTimeStamp = Time.time;
        string[] command = cmd.Split(new char[] { ';', ':' });
        for(int i =0; i < command.Length - 1; i = i + 2)
        {
            int value = 1;
            Int32.TryParse(command[i + 1],out value);
            ProcessCommand(command[i], value * .1f);
        }

    }



    /// <summary>
    /// The parameter is one code, not the field of the same name. For er, ea and es suffix 1 gives
    /// -value and 2 gives +value; em is reversed; suffix 0 zeroes the axis. Unknown codes change no
    /// target, but both dead-zone checks still rerun on opponentSeat.
    /// </summary>
    private void ProcessCommand(string curentCommond, float value)
    {
        if (curentCommond == "er1")
        {
            j1hTarget = -value;
        }
        else if (curentCommond == "er2")
        {
            j1hTarget = value;
        }
        else if (curentCommond == "er0")
        {
            j1hTarget = 0;
        }

        if (curentCommond == "ea1")
        {
            j1vTarget = -value;
        }
        else if (curentCommond == "ea2")
        {
            j1vTarget = value;
        }
        else if (curentCommond == "ea0")
        {
            j1vTarget = 0;
        }



        if (Mathf.Abs(j1vTarget) <= .1f && Mathf.Abs(j1hTarget) <= .1f)
        {
            opponentSeat.joystick1Glow.SetActive(false);
            opponentSeat.GlowJoystic1(3);
        }
        else
        {
            opponentSeat.joystick1Glow.SetActive(true);

            joystickOneEnabled = true;
            opponentSeat.GlowJoystic1(1);
        }



        if (curentCommond == "es1")
        {
            j2hTarget = -value;
        }
        else if (curentCommond == "es2")
        {
            j2hTarget = value;
        }
        else if (curentCommond == "es0")
        {
            j2hTarget = 0;
        }

        if (curentCommond == "em1")
        {
            j2vTarget = value;
        }
        else if (curentCommond == "em2")
        {
            j2vTarget = -value;
        }
        else if (curentCommond == "em0")
        {
            j2vTarget = 0;
        }

        if (Mathf.Abs(j2vTarget) <= .1f && Mathf.Abs(j2hTarget) <= .1f)
        {
            opponentSeat.joystick2Glow.SetActive(false);
            opponentSeat.GlowJoystic2(3);
        }
        else
        {
            opponentSeat.joystick2Glow.SetActive(true);
            opponentSeat.GlowJoystic2(1);
            joystickOneEnabled = false;
        }

    }

    /// <summary>
    /// Shows only the glow of the stick joystickOneEnabled marks as last active on opponentSeat.
    /// </summary>
    void SwitchJoystick()
    {
        if (joystickOneEnabled)
        {
            opponentSeat.joystick1Glow.SetActive(true);
            opponentSeat.joystick2Glow.SetActive(false);
        }
        else
        {
            opponentSeat.joystick1Glow.SetActive(false);
            opponentSeat.joystick2Glow.SetActive(true);
        }
    }


    /// <summary>
    /// Lights the local seat's glow for whichever stick InputCotrol reports as active; it never
    /// turns a glow off.
    /// </summary>
    public void OnTakeControl()
    {
        if (InputCotrol.instance.joystickOneEnabled)
        {
            currentSeat.joystick1Glow.SetActive(true);
        }
        else
        {
            currentSeat.joystick2Glow.SetActive(true);
        }
    }

    public void OnTakeControl(bool isLeft)
    {
    }
    public void OnControlUpdate()
    {
    }

}
