/*
 * Routes SmartFoxServer traffic through one shared instance. Incoming events are handed to
 * ProcessMessage, ProcessVars or ProcessExtension, which look up callbacks registered under a
 * string key (the public message text, the room variable name, or the extension command) and
 * invoke them. Outgoing public messages, room variables and extension requests go out through
 * SmartfoxManager.instance.sfs; the public message and extension senders do nothing while
 * SmartfoxManager has no current room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Logging;
using UnityEngine;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Util;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests.Buddylist;

namespace Network
{
    public class NetworkManager
    {
        /// <summary>
        /// Created by the static initializer; the private constructor blocks other instances.
        /// </summary>
        static readonly NetworkManager instance = new NetworkManager();
        NetworkManager()
        {

        }

        public static NetworkManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Callbacks per public message text; each entry is seeded with an empty handler so it
        /// never becomes null.
        /// </summary>
        Dictionary<string, Action<BaseEvent>> messages = new Dictionary<string, Action<BaseEvent>>();
        /// <summary>
        /// Callbacks per room variable name; these and the extension entries hold only the
        /// registered delegates, so removing the last one leaves a null value under the key.
        /// </summary>
        Dictionary<string, Action<RoomVariable>> roomvars = new Dictionary<string, Action<RoomVariable>>();
        Dictionary<string, Action<BaseEvent>> extension = new Dictionary<string, Action<BaseEvent>>();


        //PUBLIC MESSAGES
        /*-----------------------------------------------------------------------------*/

        public void AddMessageListener(string cmd, Action<BaseEvent> callback)
        {
            //checking if key is not in dic, if not, add the key
            if (!messages.ContainsKey(cmd))
            {
                // The empty seed keeps messages[cmd] non-null after every real listener is
                // removed, which lets ProcessMessage invoke it without a null check.
                messages[cmd] = (BaseEvent a) => { };
            }
            messages[cmd] += callback;
        }

        public void RemoveMessageListener(string cmd, Action<BaseEvent> callback)
        {
            if (messages.ContainsKey(cmd))
            {
                messages[cmd] -= callback;
            }
        }

        public void ProcessMessage(BaseEvent evt)
        {
            // The message text itself is the key; a text with no listeners is dropped silently.
            string cmd = (string)evt.Params["message"];
            if (messages.ContainsKey(cmd))
            {
                messages[cmd].Invoke(evt);
                return;
            }
        }

        public void SendPublicMessage(string msg)
        {
            if (SmartfoxManager.instance.myRoom == null)
                return;
            // In simulator mode the room is named explicitly; other drone types send the request
            // without a room argument.
            if (DroneSettings.droneType == DroneSettings.DRONE_SIMULATOR)
                SmartfoxManager.instance.sfs.Send(new PublicMessageRequest(msg, null, SmartfoxManager.instance.myRoom));
            else
                SmartfoxManager.instance.sfs.Send(new PublicMessageRequest(msg));
        }

        public void SendPublicMessage(string msg, ISFSObject sfso)
        {
            if (SmartfoxManager.instance.myRoom == null)
                return;
            if (DroneSettings.droneType == DroneSettings.DRONE_SIMULATOR)
                SmartfoxManager.instance.sfs.Send(new PublicMessageRequest(msg, sfso, SmartfoxManager.instance.myRoom));
            else
                SmartfoxManager.instance.sfs.Send(new PublicMessageRequest(msg, sfso));
        }
        //-----------------------------------------------------------------------------*/



        //ROOM VARIABLES
        /*-----------------------------------------------------------------------------*/

        public void SendRoomVariable(RoomVariable roomVar)
        {
            // No room check here, unlike the message senders; the single variable is wrapped in a
            // one-item list for the request.
            SmartfoxManager.instance.sfs.Send(new SetRoomVariablesRequest(new List<RoomVariable> { roomVar }));
        }

        public void AddVariableListener(String cmd, Action<RoomVariable> callback)
        {
            // A key left holding null after its last removal still passes ContainsKey, and adding
            // to a null delegate simply yields the new callback.
            if (roomvars.ContainsKey(cmd))
                roomvars[cmd] += callback;
            else
                roomvars[cmd] = callback;
        }

        public void RemoveVariableListener(String cmd, Action<RoomVariable> callback)
        {
            if (roomvars.ContainsKey(cmd))
                roomvars[cmd] -= callback;
        }

        //get value of the room variable
        public RoomVariable GetRoomVariable(string roomVarName)
        {
            // Returns null when SmartfoxManager has no instance or no current room.
            return SmartfoxManager.instance?.myRoom?.GetVariable(roomVarName);
        }

        //get the session_id of the controller to make sure copter only communicates with it
        public int GetControllerSessionId()
        {
            var roomVariable = SmartfoxManager.instance?.myRoom?.GetVariable("controller_session_id");

            // A missing variable yields 0 rather than an exception.
            if (roomVariable != null)
                return roomVariable.GetIntValue();
            else
                return 0;
        }

        public void ProcessVars(BaseEvent evt)
        {
            //get all changed variables
            foreach (string room_var in (ArrayList)evt.Params["changedVars"])
            {
                //check if room var is in the list and invoke it
                if (roomvars.ContainsKey(room_var))
                {
                    // Reads the variable's current value from the room rather than from the event,
                    // and may pass null to the callbacks if the room is gone.
                    var rv = GetRoomVariable(room_var);
                    //checking if there is no nulls
                    if (roomvars[room_var] != null)
                        roomvars[room_var].Invoke(rv);

                }
            }

        }
        //-----------------------------------------------------------------------------*/


        //EXTENSION RESPONCES
        /*-----------------------------------------------------------------------------*/
        public void AddExtensionListener(string cmd, Action<BaseEvent> callback)
        {
            if (extension.ContainsKey(cmd))
            {
                extension[cmd] += callback;
            }
            else
            {
                extension[cmd] = callback;
            }
        }

        public void RemoveExtensionListener(string cmd, Action<BaseEvent> callback)
        {
            if (extension.ContainsKey(cmd))
            {
                extension[cmd] -= callback;
            }
        }

        public void ProcessExtension(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            if (extension.ContainsKey(cmd))
            {
                // The null-conditional covers keys whose listeners were all removed.
                extension[cmd]?.Invoke(evt);
                return;
            }
        }



        public void SendExtentionResponce(string msg, ISFSObject sfso)
        {
            if (SmartfoxManager.instance.myRoom == null)
                return;
            // Same room rule as SendPublicMessage: skipped with no room, with the room passed
            // explicitly only in simulator mode.
            if (DroneSettings.droneType == DroneSettings.DRONE_SIMULATOR)
                SmartfoxManager.instance.sfs.Send(new ExtensionRequest(msg, sfso, SmartfoxManager.instance.myRoom));
            else
                SmartfoxManager.instance.sfs.Send(new ExtensionRequest(msg, sfso));
            Debug.Log("Extension Response send");
        }



    }
}
