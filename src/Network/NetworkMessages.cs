/*
 * Dispatches incoming public messages to Message objects that are registered once, in the
 * singleton's constructor, each keyed both by its runtime type and by its name. ProcessMessage
 * looks in the regular table first; names marked ingoreMine sit in a second table that is
 * consulted only when the sender is not the local user, so messages the local user sent never
 * reach those handlers.
 */
using System;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Logging;
using UnityEngine;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Util;


namespace Network
{
    public class NetworkMessages
    {
        

        static readonly NetworkMessages instance = new NetworkMessages();
        public delegate void PublicMessageDelegate(BaseEvent evt);

        Dictionary<Type, Message> messagesTypes = new Dictionary<Type, Message>();
        Dictionary<string, PublicMessageDelegate> messages = new Dictionary<string, PublicMessageDelegate>();
        Dictionary<string, PublicMessageDelegate> messagesIgnoreMine = new Dictionary<string, PublicMessageDelegate>();

        NetworkMessages()
        {
            AddMessage(new RobotTelemetry("robot_telemetry"));
        }

        public static NetworkMessages Instance
        {
            get
            {
                return instance;
            }
        }

        void AddMessage(Message msg)
        {
            messagesTypes.Add(msg.GetType(), msg);
            // Each message lands in exactly one name table; Dictionary.Add throws if a type or
            // name is registered twice.
            if(msg.ingoreMine == true)
                messagesIgnoreMine.Add(msg.name, msg.Receive);
            else
                messages.Add(msg.name, msg.Receive);
        }

        public Message GetMessageInstance<T>()
        {
            Type t = typeof(T);
            // Matches the exact runtime type, so asking for a base class of a registered message
            // finds nothing and logs an error.
            if (messagesTypes.ContainsKey(t))
            {
                return messagesTypes[t];
            }
            Debug.LogError("message not found");
            return null;
        }

        public void ProcessMessage(BaseEvent evt)
        {
            string cmd = (string)evt.Params["message"];
            if (messages.ContainsKey(cmd))
            {
                messages[cmd].Invoke(evt);
                return;
            }
            else
            {
                User user = (User)evt.Params["sender"];
                if (user.IsItMe == false && messagesIgnoreMine.ContainsKey(cmd))
                {
                    messagesIgnoreMine[cmd].Invoke(evt);
                }
            }
        }
    }
}
