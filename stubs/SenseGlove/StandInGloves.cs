// Stand-in-only hooks (not in Unity) for the SenseGlove stand-in: connect a glove to a hand, set its readings, read the commands it got.
using SG;
using SGCore.SG;

namespace UnityEngine.StandIn
{
    public static class Gloves
    {
        public static SenseGlove Connect(bool rightHand, SG_TrackedHand hand = null)
        {
            SenseGlove glove = new SenseGlove { m_Right = rightHand };
            SenseGlove.s_Connected.Add(glove);
            if (hand != null) hand.m_Glove = glove;
            return glove;
        }

        public static void Attach(SG_TrackedHand hand, SenseGlove glove) => hand.m_Glove = glove;

        public static void Disconnect(SenseGlove glove) => SenseGlove.s_Connected.Remove(glove);

        public static void DisconnectAll() => SenseGlove.s_Connected.Clear();

        public static void SetFlexion(SenseGlove glove, float[] flexion) => glove.m_Flexion = (float[])flexion.Clone();

        public static void SetSensorAngles(SenseGlove glove, float[][] angles) => glove.m_Angles = angles;

        // The last force-feedback levels sent (null when none).
        public static int[] LastForceFeedback(SenseGlove glove) => glove.m_LastForceFeedback;

        // The last buzz levels sent and their duration (null when none).
        public static (int[] levels, float duration) LastBuzz(SenseGlove glove) => (glove.m_LastBuzz, glove.m_LastBuzzDuration);
    }
}
