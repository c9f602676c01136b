/*
 * Copies the room variable keyed by this object's name into sfso and raises OnUpdate when it holds
 * an object; Send is empty, so this class only reads.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Entities.Variables;
using System;
using UnityEngine;

namespace Network
{
    public class ARObjects : NetworkVar
    {
        public ISFSObject sfso;

        public event Action OnUpdate = () => { };
        public ARObjects(string name) : base(name)
        {

        }

        public override void Receive()
        {
            RoomVariable rVal = SmartfoxManager.instance.myRoom.GetVariable(name);
            if (rVal != null)
            {
                // sfso is assigned before the null check, so a null value clears it without
                // raising OnUpdate.
                sfso = rVal.GetSFSObjectValue();
                if (sfso != null)
                {
                    Debug.Log("arobjects " + sfso.ToJson());
                    OnUpdate();
                }

            }
        }

        public override void Send()
        {

        }
    }
}
