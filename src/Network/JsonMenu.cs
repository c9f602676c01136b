/*
 * Keeps the shared JsonUI.Menu.menuSFSO in step with the persistent room variable "jsonMenu":
 * Receive copies the variable in and raises OnJsonMenuUpdate, and Send writes the current menu
 * back.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using System;
using UnityEngine;

namespace Network
{
    public class JsonMenu : NetworkVar
    {
        public event Action OnJsonMenuUpdate = () => { };
        public JsonMenu(string name) : base(name)
        {

        }

        public override void Receive()
        {
            // Uses the fixed key "jsonMenu" rather than the name passed to the constructor, which
            // matches what Send writes.
            RoomVariable rVal = SmartfoxManager.instance.myRoom.GetVariable("jsonMenu");
            if (rVal != null)
            {
                JsonUI.Menu.menuSFSO = rVal.GetSFSObjectValue();
                if (JsonUI.Menu.menuSFSO != null)
                {
                    Debug.Log("menu " + JsonUI.Menu.menuSFSO.ToJson());
                    OnJsonMenuUpdate();
                }
            }
        }

        public override void Send()
        {
            RoomVariable rVar = new SFSRoomVariable("jsonMenu", JsonUI.Menu.menuSFSO);
            // Marking it persistent means the variable is not removed when this user leaves the
            // room.
            rVar.IsPersistent = true;
            SmartfoxManager.instance.sfs.Send(new SetRoomVariablesRequest(new RoomVariable[] { rVar }));
            Debug.Log("test message sent");
        }
    }
}
