/*
 * Turns drone control input into engine sound and voice cues. Both UpdateSound overloads, one for
 * an ISFSObject and one for a command string, find the strongest axis, play its clip through
 * SoundManager, set the move, rotate and upDown levels and reset stopTimer. Update runs every
 * frame, copies those levels into the four DroneEngineSound rotors' AccelInput and zeroes them
 * after more than a second without new input. A "t1" command starts JumpUP, which holds all rotors
 * at full input for three seconds while isJump keeps Update's idle branch from zeroing them.
 */
using System.Collections;
using System.Collections.Generic;
using MapboxAccounts;
using Sfs2X.Entities.Data;
using UnityEngine;

public class DroneSoundManager : MonoBehaviour
{
    public static DroneSoundManager instace;
    public float distance = 1.0f;
    public DroneEngineSound frontLeft;
    public DroneEngineSound frontRight;

    public DroneEngineSound backLeft;

    public DroneEngineSound backRight;

    public float minVolume = 0.5f;

    float move = 0;
    float rotate = 0;
    float upDown = 0;

    bool isJump = false;

    string previousCmd;

    float stopTimer = 0;

    void Awake() => instace = this;

    void OnEnable()
    {
        UpdateDistance();
    }

    /// <summary>
    /// Drive mode puts all four emitters on the x axis at ±distance, so front and back pairs share
    /// a spot; fly mode puts them on square corners, e.g. distance 1 places frontLeft at (-1, 0,
    /// 1). These are world positions.
    /// </summary>
    void UpdateDistance()
    {
        if(DroneSettings.IsDrive())
        {
            frontLeft.transform.position = new Vector3(-distance, 0, 0);
            frontRight.transform.position = new Vector3(distance, 0, 0);
            backLeft.transform.position = new Vector3(-distance, 0, 0);
            backRight.transform.position = new Vector3(distance, 0, 0);
        }
        else
        {
            frontLeft.transform.position = new Vector3(-distance, 0, distance);
            frontRight.transform.position = new Vector3(distance, 0, distance);
            backLeft.transform.position = new Vector3(-distance, 0, -distance);
            backRight.transform.position = new Vector3(distance, 0, -distance);
        }
    }
    void Update()
    {
        // The floor is reset from minVolume every frame, so the 0.25 set for descending flight
        // lasts only that frame.
        DroneEngineSound.minVolume = minVolume;
        stopTimer += Time.deltaTime;

        // With no input for over a second, all three levels drop to 0 and the idle branch below
        // silences the rotors.
        if(stopTimer > 1)
        {
            stopTimer = 0;
            upDown = 0;
            rotate = 0;
            move = 0;
        }

        // Later blocks overwrite earlier ones: climbing beats rotation, which beats forward/back
        // motion; motion sets the front rotors to move and the back ones to its negative.
        if (move != 0)
        {
            frontLeft.AccelInput = move;
            frontRight.AccelInput = move;
            backLeft.AccelInput = -move;
            backRight.AccelInput = -move;
        }

        if (rotate != 0)
        {
            frontLeft.AccelInput = -rotate;
            backLeft.AccelInput = -rotate;
            frontRight.AccelInput = rotate;
            backRight.AccelInput = rotate;
        }

        if (upDown > 0)
        {
            frontLeft.AccelInput = upDown;
            backLeft.AccelInput = upDown;
            frontRight.AccelInput = upDown;
            backRight.AccelInput = upDown;
        }
        else if(DroneSettings.IsFly() && upDown < 0)
        {
            DroneEngineSound.minVolume = 0.25f;
        }

        // While JumpUP runs, the all-zero case is skipped so its full input survives the timeout.
        if(!isJump)
        {
            if (upDown == 0 && rotate == 0 && move == 0)
            {
                frontLeft.AccelInput = 0;
                backLeft.AccelInput = 0;
                frontRight.AccelInput = 0;
                backRight.AccelInput = 0;
            }
        }
    }

    private IEnumerator JumpUP()
    {
        isJump = true;
        float forceTime = 3;
        frontLeft.AccelInput = 1;
        backLeft.AccelInput = 1;
        frontRight.AccelInput = 1;
        backRight.AccelInput = 1;
        yield return new WaitForSeconds(forceTime);
        frontLeft.AccelInput = 0;
        backLeft.AccelInput = 0;
        frontRight.AccelInput = 0;
        backRight.AccelInput = 0;
        isJump = false;
    }
    int prevClipId = -1;
    /// <summary>
    /// Passes true to PlaySingle only when the clip id differs from the previous call's, e.g. ids
    /// 2, 2, 3 pass true, false, true.
    /// </summary>
    void PlayClip(AudioClip clip, int id)
    {
        var loop = id != prevClipId;
        prevClipId = id;
        SoundManager.instance.PlaySingle(clip,loop);
    }

    public void UpdateSound(ISFSObject sfso)
    {
        int yaw = sfso.GetInt("yaw");
        int roll = sfso.GetInt("roll");
        int pitch = sfso.GetInt("pitch");
        // gaz is negated so a positive value here selects the up clip.
        int gaz = -sfso.GetInt("gaz");

        UserType ut = (UserType)sfso.GetInt("ut");

        int maxVal = 0;
        int max = 0;

        // The axis with the largest absolute value wins, and strict comparisons let a tie keep the
        // earlier axis. E.g. yaw 5, roll -30, pitch 20 and gaz read as -40 give 40 on gaz, so max
        // is 3 and the up clip plays.
        if( Mathf.Abs(yaw) > maxVal)
        {
            maxVal = Mathf.Abs(yaw);
            max = 0;
        }
        
        if( Mathf.Abs(roll) > maxVal)
        {
            maxVal = Mathf.Abs(roll);
            max = 1;
        }
        
        if( Mathf.Abs(pitch) > maxVal)
        {
            maxVal = Mathf.Abs(pitch);
            max = 2;
        }
        
        if( Mathf.Abs(gaz) > maxVal)
        {
            maxVal = Mathf.Abs(gaz);
            max = 3;
        }

        // Readings of 10 or less are ignored and do not reset stopTimer, so the levels time out
        // after a second.
        if(maxVal <= 10)
        {
            return;
        }

        stopTimer = 0;

        if(max == 2)
        {
            if (pitch < 0)
            {
                PlayClip(InputCotrol.instance.move_leftClip, 6);
                rotate = -1;
            }
            else
            {
                PlayClip(InputCotrol.instance.move_righClip, 7);
                rotate = 1;

            }
        }
        else if(max == 3)
        {
            if (gaz > 0)
            {
                PlayClip(InputCotrol.instance.move_upClip, 4);
                upDown = 1;
            }
            else
            {
                PlayClip(InputCotrol.instance.move_downClip, 5);
                upDown = 0;

            }
        }
        else if(max == 1)
        {
            if (roll < 0)
            {
                move = -1;

                // The config's inputvertical message or the camera observer user type chooses tilt
                // voice clips over forward/backward clips.
                if(ConfigLoader.configData["messages"]["inputvertical"].str == "tilt" || ut == UserType.CAMERA_OBSERVER)
                    PlayClip(VoiceCommandsManager.instance.tiltUpClip, 2);
                else
                    PlayClip(InputCotrol.instance.motion_forwardClip, 2);
            }
            else
            {
                if(ConfigLoader.configData["messages"]["inputvertical"].str == "tilt" || ut == UserType.CAMERA_OBSERVER)
                    PlayClip(VoiceCommandsManager.instance.tiltDownClip, 3);
                else
                    PlayClip(InputCotrol.instance.motion_backwardClip, 3);
                
                move = 1;
            }
        }else if(max == 0)
        {
            if(yaw < 0)
            {
                PlayClip(InputCotrol.instance.rotate_leftClip, 0);
                rotate = -1;
            }
            else
            {
                PlayClip(InputCotrol.instance.rotate_rightClip, 1);
                rotate = 1;
            }
        }
    }

    public void PlayTakeoff()
    {
        SoundManager.instance.PlaySingle(InputCotrol.instance.takeoffClip,true);
    }
    /// <summary>
    /// Handles the string command form: "t1" starts the jump unless one is running, with a takeoff
    /// sound outside drive mode; other commands are name:value pairs.
    /// </summary>
    public void UpdateSound(string curentCommond)
    {
        if(!isJump && curentCommond == "t1")
        {
            StartCoroutine(JumpUP());
            previousCmd = curentCommond;
            stopTimer = 0;
            if(!DroneSettings.IsDrive())
            {
                SoundManager.instance.PlaySingle(InputCotrol.instance.takeoffClip,true);
            }
            return;
        }

        // Splitting on both separators yields alternating names and values, e.g.
        // "es1:5;ea1:0;em1:9;er1:2" gives eight tokens; fewer than eight is ignored.
        string[] lastEvent = curentCommond.Split(new char[] { ';', ':' });

        if(lastEvent.Length < 8)
            return;

        int maxVal  = 0;
        int max = 0;

        // Picks the pair with the largest value, counting unparsable values as 0; in the example
        // em1 with 9 wins, max is 4 and move becomes -9.
        for(int i=0;i < lastEvent.Length - 1 ;i= i+2)
        {
            int val = 0;
            int.TryParse(lastEvent[i + 1] , out val);

            if(val > maxVal)
            {
                maxVal = val;
                max = i;
            }
        }

        // All values 0 stop every level at once instead of waiting for the timeout.
        if(maxVal == 0)
        {
            rotate = 0;
            upDown = 0;
            move = 0;
            return;
        }

        stopTimer = 0;

        // The winning pair's index selects the axis and its name the direction; pairs past the
        // fourth match no branch.
        if(max == 0)
        {
            if(lastEvent[max] == "es1")
            {
                SoundManager.instance.PlaySingle(InputCotrol.instance.move_leftClip);
                rotate = -maxVal;
            }
            else
            {
                SoundManager.instance.PlaySingle(InputCotrol.instance.move_righClip);
                rotate = maxVal;
            }
        }else if(max == 2)
        {
            if(lastEvent[max] == "ea1")
            {
                SoundManager.instance.PlaySingle(InputCotrol.instance.move_upClip);
                upDown = maxVal;
            }
            else
            {
                SoundManager.instance.PlaySingle(InputCotrol.instance.move_downClip);
                upDown = 0;
            }
        }else if(max == 4)
        {
            if(lastEvent[max] == "em1")
            {
                move = -maxVal;
                SoundManager.instance.PlaySingle(InputCotrol.instance.motion_forwardClip);
            }
            else
            {
                SoundManager.instance.PlaySingle(InputCotrol.instance.motion_backwardClip);
                move = maxVal;
            }
        }
        else if(max == 6)
        {
            if(lastEvent[max] == "er1")
            {
                SoundManager.instance.PlaySingle(InputCotrol.instance.rotate_leftClip);
                rotate = -maxVal;
            }
            else
            {
                SoundManager.instance.PlaySingle(InputCotrol.instance.rotate_rightClip);
                rotate = maxVal;
            }
        }
    }
}
