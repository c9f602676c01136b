/*
 * Mirrors the text box room variable into sfso for OnUpdate listeners, and SendVar publishes a
 * generated set of six text boxes as that persistent variable.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using System;
using UnityEngine;

namespace Network
{
    public class TextBoxes : NetworkVar
    {
        public ISFSObject sfso;
        /// <summary>
        /// This counter is shared by all instances and never reset, so labels keep counting across
        /// calls: the first call writes "text  1" to "text  6", and the next starts at "text  7".
        /// </summary>
        private static int count = 1;
        public event Action OnUpdate = () => { };
        public TextBoxes(string name) : base(name)
        {

        }

        public override void Receive()
        {
            RoomVariable rVal = SmartfoxManager.instance.myRoom.GetVariable(name);
            if (rVal != null)
            {
                sfso = rVal.GetSFSObjectValue();
                if (sfso != null)
                {
                    Debug.Log("textboxes " + sfso.ToJson());
                    OnUpdate();
                }

            }
        }

        public override void Send()
        {
            
        }

        public void SendVar()
        {
            ISFSObject textboxes = new SFSObject();
            ISFSArray texts = new SFSArray();
            textboxes.PutSFSArray("texts", texts);
            // y and i are both doubles; i runs from 1 to 6, giving ids text1 to text6.
            for (double y = -3, i=1; i <=6 ; i++)
            {
                ISFSObject text = new SFSObject();

                text.PutUtfString("id", "text"+i);
                text.PutUtfString("text", "text  " +count);
                count = count + 1;
                text.PutBool("enabled", true);
                text.PutBool("lookAt", true);

                ISFSArray transform = new SFSArray();
                transform.AddDouble(-7.5); //x
                // The second position value is y, which starts at -3 and grows by 0.5 per box, so
                // the boxes sit at -3, -2.5 and so on up to -0.5, each with first value -7.5 and
                // third value 0.5.
                transform.AddDouble(y); //z
                transform.AddDouble(0.5); //y


                text.PutSFSArray("position", transform);
                ISFSArray rotation = new SFSArray();
                rotation.AddDouble(0); //x
                rotation.AddDouble(0); //y
                rotation.AddDouble(0); //z
                text.PutSFSArray("rotation", rotation);
                text.PutDouble("scale", 1);
                y = y + 0.5;
                texts.AddSFSObject(text);
            }

            RoomVariable rVar = new SFSRoomVariable(name, textboxes);
            rVar.IsPersistent = true;
            SmartfoxManager.instance.sfs.Send(new SetRoomVariablesRequest(new RoomVariable[] { rVar }));
        }
    }
}
