// Stand-in for the SenseGlove device library SGCore (headless): no glove is connected unless a test connects one; commands sent to a glove are only recorded.
using System.Collections.Generic;

namespace SGCore.SG
{
    // Raw sensor angles per finger (5 fingers x 4 angles, radians).
    public class SG_SensorData
    {
        public SG_SensorData(float[][] sensorAngles) { SensorAngles = sensorAngles; }

        public float[][] SensorAngles { get; }
    }

    // One connected glove.
    public class SenseGlove
    {
        internal static readonly List<SenseGlove> s_Connected = new List<SenseGlove>();

        internal bool m_Right;
        internal float[] m_Flexion = new float[5];
        internal float[][] m_Angles = NewAngles();
        internal int[] m_LastForceFeedback;
        internal int[] m_LastBuzz;
        internal float m_LastBuzzDuration;

        internal bool IsConnected => s_Connected.Contains(this);

        internal static float[][] NewAngles()
        {
            float[][] angles = new float[5][];
            for (int i = 0; i < 5; i++) angles[i] = new float[4];
            return angles;
        }

        // The first connected glove.
        public static bool GetSenseGlove(out SenseGlove glove)
        {
            glove = s_Connected.Count > 0 ? s_Connected[0] : null;
            return glove != null;
        }

        // The first connected glove of that hand.
        public static bool GetSenseGlove(bool rightHanded, out SenseGlove glove)
        {
            glove = s_Connected.Find(g => g.m_Right == rightHanded);
            return glove != null;
        }

        public bool GetSensorData(out SG_SensorData data)
        {
            if (!IsConnected)
            {
                data = null;
                return false;
            }
            float[][] copy = new float[m_Angles.Length][];
            for (int i = 0; i < m_Angles.Length; i++) copy[i] = (float[])m_Angles[i].Clone();
            data = new SG_SensorData(copy);
            return true;
        }
    }
}

namespace SGCore.Haptics
{
    // Force-feedback levels per finger, 0 (free) to 100 (full brake).
    public class SG_FFBCmd
    {
        public static readonly SG_FFBCmd Off = new SG_FFBCmd(new int[5]);

        public SG_FFBCmd(int[] levels)
        {
            int[] copy = new int[5];
            for (int i = 0; i < copy.Length && levels != null && i < levels.Length; i++)
                copy[i] = System.Math.Clamp(levels[i], 0, 100);
            Levels = copy;
        }

        public int[] Levels { get; }
    }

    // Vibration levels per finger, 0 to 100.
    public class SG_BuzzCmd
    {
        public SG_BuzzCmd(int[] levels)
        {
            int[] copy = new int[levels?.Length ?? 0];
            for (int i = 0; i < copy.Length; i++) copy[i] = System.Math.Clamp(levels[i], 0, 100);
            Levels = copy;
        }

        public int[] Levels { get; }
    }

    // A buzz that the glove itself stops after the duration (seconds).
    public class SG_TimedBuzzCmd
    {
        public SG_TimedBuzzCmd(SG_BuzzCmd command, float duration, float elapsed)
        {
            Command = command;
            Duration = duration;
            Elapsed = elapsed;
        }

        public SG_BuzzCmd Command { get; }
        public float Duration { get; }
        public float Elapsed { get; }
    }
}

namespace SGCore.UI
{
    // The namespace is imported by the program; nothing from it is used.
    internal static class SGCoreUINamespace { }
}

namespace SGCore.GUI
{
    // The namespace is imported by the program; nothing from it is used.
    internal static class SGCoreGUINamespace { }
}

namespace SGCoreCS
{
    // The namespace is imported by the program; nothing from it is used.
    internal static class SGCoreCSNamespace { }
}
