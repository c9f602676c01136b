// Stand-in for the SenseGlove Unity components (namespace SG, headless): a tracked hand shows a glove only when a test connects one to it.
using SGCore.Haptics;
using SGCore.SG;
using UnityEngine;

namespace SG
{
    public interface IHandPoseProvider
    {
    }

    public interface IHandFeedbackDevice
    {
    }

    public class SG_HapticGlove : MonoBehaviour, IHandPoseProvider, IHandFeedbackDevice
    {
    }

    public class SG_TrackedHand : MonoBehaviour
    {
        internal SenseGlove m_Glove;

        public MonoBehaviour handTrackingSource;
        public MonoBehaviour hapticsSource;

        public bool HandModelEnabled { get; set; } = true;

        public void Setup()
        {
        }

        public bool IsConnected() => m_Glove != null && m_Glove.IsConnected;

        // Flexion per finger, 0 (open) to 1 (closed); zeros when no glove is connected.
        public bool GetNormalizedFlexion(out float[] flexion)
        {
            if (!IsConnected())
            {
                flexion = new float[5];
                return false;
            }
            flexion = (float[])m_Glove.m_Flexion.Clone();
            return true;
        }

        public void SendCmd(SG_FFBCmd command)
        {
            if (IsConnected() && command != null) m_Glove.m_LastForceFeedback = (int[])command.Levels.Clone();
        }

        public void SendCmd(SG_TimedBuzzCmd command)
        {
            if (!IsConnected() || command == null) return;
            m_Glove.m_LastBuzz = (int[])command.Command.Levels.Clone();
            m_Glove.m_LastBuzzDuration = command.Duration;
        }
    }
}
