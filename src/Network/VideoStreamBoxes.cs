/*
 * Mirrors the stream layout room variable into sfso for OnUpdate listeners. SendVar publishes six
 * stream boxes, keyed stream1 to stream6 and spaced around a caller-given position, as a
 * persistent room variable named after this object.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Network
{
    public class VideoStreamBoxes : NetworkVar
    {
        public ISFSObject sfso;
        public event Action OnUpdate = () => { };
        public VideoStreamBoxes(string name) : base(name)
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
                    Debug.Log("stream " + sfso.ToJson());
                    OnUpdate();
                }

            }
        }

        public override void Send()
        {
            
        }

        /// <summary>
        /// postion must hold at least three values, and only the first three are used.
        /// </summary>
        public  void SendVar(double[] postion)
        {
            ISFSObject iSFSObject = new SFSObject();
            ISFSArray streams = new SFSArray();
            iSFSObject.PutSFSArray("streams", streams);
            // y starts at -3 and rises by 0.5 after each stream, so the offsets run from -3 to
            // -0.5.
            for (double y = -3, i = 1; i <= 6; i++)
            {
                ISFSObject stream = new SFSObject();
                streams.AddSFSObject(stream);
                stream.PutUtfString("key","stream"+i );

                stream.PutBool("enabled", true);
                stream.PutBool("lookAt", true);

                ISFSArray transform = new SFSArray();
                // The given position, with the loop value added to its second coordinate.
                transform.AddDouble(postion[0]); //x
                // With postion {0, 2, 1}, the first stream lands at [0, -1, 1] and the sixth at
                // [0, 1.5, 1].
                transform.AddDouble(postion[1] + y); //z
                transform.AddDouble(postion[2]); //y


                stream.PutSFSArray("position", transform);
                ISFSArray rotation = new SFSArray();
                rotation.AddDouble(0); //x
                rotation.AddDouble(0); //y
                rotation.AddDouble(0); //z
                stream.PutSFSArray("rotation", rotation);
                // Rotation is always zero and scale is 1, and enabled and lookAt are set true for
                // every stream.
                stream.PutDouble("scale", 1);
                y = y + 0.5;
            }

            RoomVariable rVar = new SFSRoomVariable(name, iSFSObject);
            rVar.IsPersistent = true;
            SmartfoxManager.instance.sfs.Send(new SetRoomVariablesRequest(new RoomVariable[] { rVar }));
        }
    }
}
