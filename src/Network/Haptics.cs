/*
 * Sends and receives haptic commands as public "haptics" messages. Received data is unwrapped from
 * the event's "data" parameter and handed to OnReceive subscribers, and the two static helpers
 * each publish a fixed pattern for one hand.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using System;
using UnityEngine;

namespace Network
{
    public class Haptics : Message
    {
        public event Action<ISFSObject> OnReceive = (a) => { };
        public Haptics(string name) : base(name)
        {
            ingoreMine = false;
        }

        public override void Receive(BaseEvent evt)
        {
            Debug.Log("Haptics message received");
            // The cast expects the event to carry an SFSObject under "data".
            ISFSObject req = (SFSObject)evt.Params["data"];
            OnReceive.Invoke(req);
        }

        public override void Send()
        {
            Debug.Log("test message sent");
    }
    private struct Haptic{

      public int frequency;
	  public int amplitude;
	  public int duration;
	  public int delay;
    }

    /// <summary>
    /// Publishes three identical entries under the "right" key, each with 70, 50, 1000 and 100 for
    /// the frequency, amplitude, duration and delay fields.
    /// </summary>
    public static void sendHapticsSFSObjectRight(){
	    ISFSObject hapticsSFSO = new SFSObject();
		ISFSArray haptics = new SFSArray();
		 hapticsSFSO.PutSFSArray("right", haptics);
	 
	    for(int i = 0; i <3; i++){
			ISFSObject haptic = new SFSObject();
			haptic.PutInt("frequnecy", 70);
			haptic.PutInt("amplitude",50);
			haptic.PutInt("duration", 1000);
			haptic.PutInt("delay", 100);
			haptics.AddSFSObject(haptic);
		}
		
		Debug.Log("Haptics  " + hapticsSFSO.ToJson());
		
		
			SmartfoxManager.instance.SendPublicMessage("haptics", hapticsSFSO);
	}
	
	/// <summary>
	/// Uses the same pattern under the "left" key, except that each of the three entries has
	/// duration 200 instead of 1000.
	/// </summary>
	public static void sendHapticsSFSObject(){
	    ISFSObject hapticsSFSO = new SFSObject();
		ISFSArray haptics = new SFSArray();
		 hapticsSFSO.PutSFSArray("left", haptics);
	 
	    for(int i = 0; i <3; i++){
			ISFSObject haptic = new SFSObject();
			haptic.PutInt("frequnecy", 70);
			haptic.PutInt("amplitude",50);
			haptic.PutInt("duration", 200);
			haptic.PutInt("delay", 100);
			haptics.AddSFSObject(haptic);
		}
		
		Debug.Log("Haptics  " + hapticsSFSO.ToJson());
		
		
			SmartfoxManager.instance.SendPublicMessage("haptics", hapticsSFSO);
	}
    }
}
