using Sfs2X.Core;

namespace Network
{
    // base class for all types of messages
    public abstract class Message
    {
        public string name;
        /// <summary>
        /// Each subclass sets this in its constructor: Haptics sets it false, ControllerInput and
        /// TestMessage set it true.
        /// </summary>
        public bool ingoreMine;
        public Message(string name)
        {
            this.name = name;

        }

        public abstract void Send();
        public abstract void Receive(BaseEvent evt);
    }
}
