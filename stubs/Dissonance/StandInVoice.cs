// Stand-in-only hooks (not in Unity) for the Dissonance stand-in: the microphone (speak a frame into a room) and what was heard from a player.
using System.Collections.Generic;
using Dissonance;

namespace UnityEngine.StandIn
{
    public static class Voice
    {
        // The local player says one encoded frame into the room (opened on first use), as a push-to-talk would.
        public static void Speak(DissonanceComms comms, byte[] frame, string roomName = "Global") => comms.Speak(frame, roomName);

        public static void StopSpeaking(DissonanceComms comms, string roomName = "Global") => comms.StopSpeaking(roomName);

        // The last frames heard from the player, oldest first.
        public static IReadOnlyList<byte[]> Frames(VoicePlayerState player) => player.m_Frames;
    }
}
