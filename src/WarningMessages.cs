/*
 * Queues drone status notices and shows them one at a time, each for a set number of seconds, with
 * a matching voice clip. AddMessage builds a MessageData from either a DroneMessage value or
 * custom text and appends it to a list used as a first-in, first-out queue. When nothing is
 * showing, Update takes the head of the queue, raises displayMessage with it, plays the clip for
 * its kind and counts its time down. Once the time runs out, Update raises displayMessage with
 * null so listeners can hide the box. For some kinds, the wording and clip depend on the
 * configured start message and the current game mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One waiting or showing notice: its text, box colour, seconds left on screen, and the
/// DroneMessage kind used both for de-duplication and for picking the clip. Custom text carries
/// DroneMessage.PASSING.
/// </summary>
public class MessageData
{
    public string message;
    public MessageBoxType type;
    /// <summary>
    /// Seconds remaining; Update decrements it in place while the notice is on screen.
    /// </summary>
    public float time;
    public DroneMessage messageType;
}

public class WarningMessages : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened component; callers reach the queue through it.
    /// </summary>
    public static WarningMessages Instance;

    /// <summary>
    /// The head is at index 0: AddMessage appends and Update removes from the front. The 10 is only
    /// the starting capacity, not a limit.
    /// </summary>
    List<MessageData> messageQueue = new List<MessageData>(10);

    float time = 0;

    /// <summary>
    /// Inspector-assigned clips; Update picks one by message kind.
    /// </summary>
    [SerializeField] AudioClip takeOffClip;
    [SerializeField] AudioClip TakeoffErrorClip;
    [SerializeField] AudioClip StartRacingClip;
    [SerializeField] AudioClip CheckShieldsClip;
    [SerializeField] AudioClip BoundaryWarningClip;
    [SerializeField] AudioClip BoundaryCrossedClip;
    [SerializeField] AudioClip RingHitClip;
    [SerializeField] AudioClip RaceCompletedClip;
    [SerializeField] AudioClip RaceFailedClip;
    [SerializeField] AudioClip ReturningToBaseClip;
    [SerializeField] AudioClip MoveIntoBoxClip;

    [SerializeField] AudioClip startFlightClip;
    [SerializeField] AudioClip FlightEndedClip;

    [SerializeField] AudioClip ScanStartedClip;
    [SerializeField] AudioClip ScanStoppedClip;
    [SerializeField] AudioClip CapturingImageClip;
    [SerializeField] AudioClip CapturingMultipleImagesClip;
    [SerializeField] AudioClip StoppingMultipleImagesClip;
    [SerializeField] AudioClip VideoRecordingStartedClip;
    [SerializeField] AudioClip VideoRecordingStoppedClip;
    [SerializeField] AudioClip ReferencePointSetClip;
    [SerializeField] AudioClip ReferencePointRemovedClip;
    [SerializeField] AudioClip AutoFlyStartClip;
    [SerializeField] AudioClip AutoFlyStopClip;
    [SerializeField] AudioClip DestinationReachedClip;
    [SerializeField] AudioClip CaptureImageErrorClip;
    [SerializeField] AudioClip StartVideoRecordingErrorClip;
    [SerializeField] AudioClip StopVideoRecordingErrorClip;
    [SerializeField] AudioClip MediaStorageOptionFailedClip;
    [SerializeField] AudioClip missionLoadingClip;
    [SerializeField] AudioClip missionLoadedClip;
    [SerializeField] AudioClip missionLoadErrorClip;
    [SerializeField] AudioClip StartSessionClip;
    [SerializeField] AudioClip EndSessionClip;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns early if a message of the same kind is already waiting, so repeated triggers queue
    /// at most one. The notice currently on screen is not in the list and does not block a new one.
    /// Otherwise the method fills in text, box colour and duration, then appends.
    /// </summary>
    public void AddMessage(DroneMessage droneMessage)
    {
        // Find returns the first match or null. The comparison is on kind only, so two Takeoff
        // calls whose wording would differ still collapse into one.
        if (null != messageQueue.Find(x=>x.messageType == droneMessage))
        {
            return;
        }
        
        MessageData messageData=new MessageData();
        // Default duration in seconds; only ReturningToBase changes it to a different value.
        messageData.time = 3;
        messageData.messageType = droneMessage;
        // A kind with no case here is still queued, with null text and the default MessageBoxType,
        // and shows for 3 seconds.
        switch (droneMessage)
        {
            case DroneMessage.Takeoff:
                // The configured start message selects the wording. Update repeats the same test
                // to pick the clip, so text and sound agree while the setting stays unchanged.
                if (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                {
                    messageData.message = "Takeoff Started";
                }
                else
                {
                    messageData.message = "Start Session";
                }

                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.TakeoffError:
                messageData.message = "Takeoff Error";
                messageData.type = MessageBoxType.RED;
                break;
            case DroneMessage.StartRacing:
            
                // Tourism and free-flight modes use flight wording instead of racing wording.
                // Update reads the mode again when it chooses the clip.
                if (GameStateManager.gameMode == GameStateManager.TourismMode || GameStateManager.gameMode == GameStateManager.FreeFlightMode)
                {
                    messageData.message = "Start Flight";
                }
                else
                {
                    messageData.message = "Start Racing";
                }

                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.CheckShields:
                messageData.message = "Check Shields";
                messageData.type = MessageBoxType.RED;
                break;
            case DroneMessage.BoundaryWarning:
                messageData.message = "Approaching Boundary";
                messageData.type = MessageBoxType.YELLOW;
                break;
            case DroneMessage.BoundaryCrossed:
                // Drops every waiting notice, so the boundary alert is next in line and appears as
                // soon as the current notice expires. For example, a queue of [Ring Hit, Scan
                // Started] becomes [Boundary Crossed].
                messageQueue.Clear();
                messageData.message = "Boundary Crossed";
                messageData.type = MessageBoxType.RED;
                break;
        
            case DroneMessage.RingHit:
                messageData.message = "Ring Hit";
                messageData.type = MessageBoxType.RED;
                break;
            case DroneMessage.RaceCompleted:
                messageData.message = "Race Completed";
                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.RaceFailed:
                // Outside the racing modes, a timeout is reported as a normal end of flight in a
                // green box rather than a red failure.
                if (GameStateManager.gameMode == GameStateManager.TourismMode || GameStateManager.gameMode == GameStateManager.FreeFlightMode)
                {
                    messageData.message = "Flight Ended";
                    messageData.type = MessageBoxType.GREEN;
                }
                else
                {
                    messageData.message = "Race Failed-Timeout";
                    messageData.type = MessageBoxType.RED;
                }

                break;
            case DroneMessage.ReturningToBase:
                if (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                {
                    messageData.message = "Returning To Base";
                }
                else
                {
                    messageData.message = "Session End";
                }

                // Stays up for 10 seconds instead of 3, which holds back any later notice for that
                // long.
                messageData.time = 10;
                messageData.type = MessageBoxType.GREEN;
            
                break;
            case DroneMessage.MoveintoBox:
                messageData.message = "Returning To Map";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;

                break;
            case DroneMessage.ScanStarted:
                messageData.message = "Scan Started";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
            
                break;
            case DroneMessage.ScanStopped:
                messageData.message = "Scan Stopped";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
            
                break;
            case DroneMessage.RecardingVideoStared:
                messageData.message = "Video Recording Started";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
            
                break;
            case DroneMessage.RecardingVideoStartError:
                messageData.message = "Start Video Recording Error";
                messageData.time = 3;
                messageData.type = MessageBoxType.RED;
            
                break;
            case DroneMessage.RecardingVideoStopped:
                messageData.message = "Video Recording Stopped";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
            
                break;
            case DroneMessage.RecardingVideoStopError:
                messageData.message = "Stop Video Recording Error";
                messageData.time = 3;
                messageData.type = MessageBoxType.RED;
            
                break;
            case DroneMessage.CaputurePhoto:
                messageData.message = "Capturing Image";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.CaputurePhotoMulti:
                messageData.message = "Capturing Multiple Images";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.CaputurePhotoMultiStop:
                messageData.message = "Stopping Multiple Images";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.CapturePhotoError:
                messageData.message = "Capture Image Error";
                messageData.time = 3;
                messageData.type = MessageBoxType.RED;
                break;
            case DroneMessage.ReferencePointSet:
                messageData.message = "Reference Point Set";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.ReferencePointRemoved:
                messageData.message = "Reference Point Removed";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.AutoFlyStart:
                messageData.message = "Auto Fly Start";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.AutoFlyStop:
                messageData.message = "Auto Fly Stop";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.AutoFlyDestReached:
                messageData.message = "Destination Reached";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.NoMediaCard:
                messageData.message = "Media Storage Option Failed";
                messageData.time = 3;
                messageData.type = MessageBoxType.RED;
                break;
            case DroneMessage.MissionLoading:
                messageData.message = "Mission Loading";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.MissionLoaded:
                messageData.message = "Mission Loaded";
                messageData.time = 3;
                messageData.type = MessageBoxType.GREEN;
                break;
            case DroneMessage.MissionLoadError:
                messageData.message = "Mission Load Error";
                messageData.time = 3;
                messageData.type = MessageBoxType.RED;
                break;
        }
        
        // Appended behind everything already waiting; BoundaryCrossed reaches the front only
        // because its case cleared the list first.
        messageQueue.Add(messageData);
    }

    /// <summary>
    /// Custom text always uses kind PASSING. Any PASSING entry still waiting is removed first, so
    /// only the latest custom text survives, while one already on screen keeps its remaining time.
    /// For example, adding "A" and then "B" before either shows leaves only "B" queued, behind any
    /// DroneMessage entries.
    /// </summary>
    public void AddMessage(string customMessage, MessageBoxType boxType)
    {
        messageQueue.RemoveAll(x=>x.messageType == DroneMessage.PASSING);
        
        MessageData messageData=new MessageData();
        messageData.time = 3;
        messageData.messageType = DroneMessage.PASSING;
        messageData.message = customMessage;
        messageData.type = boxType;
        
        messageQueue.Add(messageData);
    }

    
    /// <summary>
    /// Notice on screen now, or null when none is showing; while shown, it is no longer in the
    /// queue.
    /// </summary>
    MessageData currentMessage;
    void Update()
    {
        // A new notice is taken only when none is showing. This check runs before the countdown,
        // so after a notice expires the next one appears on the following frame.
        if (currentMessage == null && messageQueue.Count > 0)
        {
            // Removing the head shifts the remaining entries down, so the oldest waiting notice is
            // always taken next.
            currentMessage = messageQueue[0];
            messageQueue.RemoveAt(0);
            // Listeners receive the MessageData object itself, which Update keeps decrementing
            // while it is shown.
            displayMessage?.Invoke(currentMessage);
            
            // In robot mode the notice is still shown but no clip plays. Returning here also skips
            // this frame's countdown, so counting starts on the next frame.
            if (GameStateManager.IsRobotMode) return;

            // PASSING, and any kind without a case below, plays no clip. Every PlaySingle call
            // here passes true as its second argument.
            switch (currentMessage.messageType)
            {
                case DroneMessage.Takeoff:
                    if (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                    {
                        SoundManager.instance.PlaySingle(takeOffClip,true);
                    }
                    else
                    {
                        SoundManager.instance.PlaySingle(StartSessionClip,true);
                    }

                    break;
                case DroneMessage.TakeoffError:
                    SoundManager.instance.PlaySingle(TakeoffErrorClip,true);
                    break;
                case DroneMessage.StartRacing:
                    if (GameStateManager.gameMode == GameStateManager.TourismMode || GameStateManager.gameMode == GameStateManager.FreeFlightMode)
                    {
                        SoundManager.instance.PlaySingle(startFlightClip,true);
                    }
                    else
                    {
                        SoundManager.instance.PlaySingle(StartRacingClip,true);
                    }

                    break;
                case DroneMessage.CheckShields:
                    SoundManager.instance.PlaySingle(CheckShieldsClip,true);
                    break;
                case DroneMessage.BoundaryWarning:
                    SoundManager.instance.PlaySingle(BoundaryWarningClip,true);
                    break;
                case DroneMessage.BoundaryCrossed:
                    SoundManager.instance.PlaySingle(BoundaryCrossedClip,true);
                    break;
        
                case DroneMessage.RingHit:
                    SoundManager.instance.PlaySingle(RingHitClip,true);
                    break;
                case DroneMessage.RaceCompleted:
                    SoundManager.instance.PlaySingle(RaceCompletedClip,true);
                    break;
                case DroneMessage.RaceFailed:
                    if (GameStateManager.gameMode == GameStateManager.TourismMode || GameStateManager.gameMode == GameStateManager.FreeFlightMode)
                    {
                        SoundManager.instance.PlaySingle(FlightEndedClip,true);
                    }
                    else
                    {
                        SoundManager.instance.PlaySingle(RaceFailedClip,true);
                    }

                    break;
                case DroneMessage.ReturningToBase:
                    // Same config test as in AddMessage: "Returning To Base" pairs with
                    // ReturningToBaseClip, and "Session End" pairs with EndSessionClip.
                    if (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                        SoundManager.instance.PlaySingle(ReturningToBaseClip,true);
                    else
                        SoundManager.instance.PlaySingle(EndSessionClip,true);
                    break;
                case DroneMessage.MoveintoBox:
                    SoundManager.instance.PlaySingle(MoveIntoBoxClip,true);
                    break;
                case DroneMessage.ScanStarted:
                    SoundManager.instance.PlaySingle(ScanStartedClip,true);
                    break;
               
                case DroneMessage.ScanStopped:
                    SoundManager.instance.PlaySingle(ScanStoppedClip,true);
                    break;
               
                case DroneMessage.CaputurePhoto:
                    SoundManager.instance.PlaySingle(CapturingImageClip,true);
                    break;
               
                case DroneMessage.CaputurePhotoMulti:
                    SoundManager.instance.PlaySingle(CapturingMultipleImagesClip,true);
                    break;
               
                case DroneMessage.CaputurePhotoMultiStop:
                    SoundManager.instance.PlaySingle(StoppingMultipleImagesClip,true);
                    break;
               
                case DroneMessage.RecardingVideoStared:
                    SoundManager.instance.PlaySingle(VideoRecordingStartedClip,true);
                    break;
               
                case DroneMessage.RecardingVideoStopped:
                    SoundManager.instance.PlaySingle(VideoRecordingStoppedClip,true);
                    break;
               
                case DroneMessage.ReferencePointSet:
                    SoundManager.instance.PlaySingle(ReferencePointSetClip,true);
                    break;
               
                case DroneMessage.ReferencePointRemoved:
                    SoundManager.instance.PlaySingle(ReferencePointRemovedClip,true);
                    break;
               
                case DroneMessage.AutoFlyStart:
                    SoundManager.instance.PlaySingle(AutoFlyStartClip,true);
                    break;
               
                case DroneMessage.AutoFlyStop:
                    SoundManager.instance.PlaySingle(AutoFlyStopClip,true);
                    break;
               
                case DroneMessage.AutoFlyDestReached:
                    SoundManager.instance.PlaySingle(DestinationReachedClip,true);
                    break;

                case DroneMessage.CapturePhotoError:
                    SoundManager.instance.PlaySingle(CaptureImageErrorClip,true);
                    break;

                case DroneMessage.NoMediaCard:
                    SoundManager.instance.PlaySingle(MediaStorageOptionFailedClip,true);
                    break;

                case DroneMessage.RecardingVideoStartError:
                    SoundManager.instance.PlaySingle(StartVideoRecordingErrorClip,true);
                    break;

                case DroneMessage.RecardingVideoStopError:
                    SoundManager.instance.PlaySingle(StopVideoRecordingErrorClip,true);
                    break;

                case DroneMessage.MissionLoading:
                    SoundManager.instance.PlaySingle(missionLoadingClip,true);
                    break;

                case DroneMessage.MissionLoaded:
                    SoundManager.instance.PlaySingle(missionLoadedClip,true);
                    break;

                case DroneMessage.MissionLoadError:
                    SoundManager.instance.PlaySingle(missionLoadErrorClip,true);
                    break;
            }
        }

        if (currentMessage != null)
        {
            // Counts down by frame time. At 3 seconds and 60 frames per second that is about 180
            // frames, and the notice ends on the first frame its time drops below zero.
            currentMessage.time -= Time.deltaTime;
            
            if (currentMessage.time<0)
            {
                // Null tells listeners to clear the box; the slot is then freed for the next
                // notice.
                displayMessage?.Invoke(null);
                currentMessage = null;
            }
        }
    }
    
    /// <summary>
    /// Starts with an empty handler, so invoking it works even with no subscribers. Subscribers
    /// receive each new notice, then null when that notice expires.
    /// </summary>
    public static event Action<MessageData> displayMessage=(a)=>{ };
}
