/*
 * Keeps one shared set of five room-variable handlers, registered in the constructor and stored
 * both by runtime type and by name. When the server reports changed room variables, ProcessVars
 * calls Receive on each handler whose name appears in the change list; ReadVars calls every
 * handler's Receive unconditionally. GetVariableInstance gives callers the handler object itself,
 * for example to call Send.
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

namespace Network
{
    public class NetworkVariables
    {
        public delegate void RoomVarDelegate();

        /// <summary>
        /// Built by the static initializer, so an exception from a duplicate registration surfaces
        /// as a TypeInitializationException when Instance is used.
        /// </summary>
        static readonly NetworkVariables instance = new NetworkVariables();

        Dictionary<Type, NetworkVar> varTypes = new Dictionary<Type, NetworkVar>();
        Dictionary<string, RoomVarDelegate> vars = new Dictionary<string, RoomVarDelegate>();

        NetworkVariables()
        {
            AddVariable(new JsonMenu("jsonMenu"));
            AddVariable(new TextBoxes("textboxes"));
            AddVariable(new VideoStreamBoxes("videostreams"));
            AddVariable(new CockpitObjects("cockpitobjects"));
            AddVariable(new ARObjects("arobjects"));
        }

        public static NetworkVariables Instance
        {
            get
            {
                return instance;
            }
        }

        void AddVariable(NetworkVar msg)
        {
            varTypes.Add(msg.GetType(), msg);
            vars.Add(msg.name, msg.Receive);
        }

        public NetworkVar GetVariableInstance<T>()
        {
            Type t = typeof(T);
            if (varTypes.ContainsKey(t))
            {
                return varTypes[t];
            }
            Debug.LogError("message not found");
            return null;
        }

        public void ProcessVars(BaseEvent evt)
        {
            //get all changed variables
            foreach (string room_var in (ArrayList)evt.Params["changedVars"])
            {
                //check if room var is in the list and invoke it
                if (vars.ContainsKey(room_var))
                {
                    // Names in the change list without a registered handler are ignored.
                    vars[room_var].Invoke();
                }
            }
        }

        public void ReadVars()
        {
            // Order follows the dictionary's enumeration, which is not guaranteed to match
            // registration order.
            foreach (string room_var in vars.Keys)
            {
                //check if room var is in the list and invoke it
                vars[room_var].Invoke();
            }
        }
    }
}
