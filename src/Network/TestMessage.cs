/*
 * A debug message whose Send logs and then publishes a public message carrying only this object's
 * name, and whose Receive only logs on arrival.
 */
using Sfs2X.Core;
using UnityEngine;

namespace Network
{
    public class TestMessage : Message
    {
        public TestMessage(string name) : base(name)
        {
            ingoreMine = true;
        }

        public override void Receive(BaseEvent evt)
        {
            Debug.Log("test message received");
        }

        public override void Send()
        {
            Debug.Log("test message sent");
            SmartfoxManager.instance.SendPublicMessage(name);
        }
    }
}
