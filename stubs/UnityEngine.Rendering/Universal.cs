// Stand-in for URP's camera data (UnityEngine.Rendering.Universal) and the render pipeline base (headless): holds the camera stack, renders nothing.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    // Imported with `using static`; it brings no members.
    public abstract class RenderPipeline
    {
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        private List<Camera> m_Cameras;

        // The overlay cameras drawn on top of this one, in order.
        public List<Camera> cameraStack => m_Cameras ??= new List<Camera>();
    }

    public static class CameraExtensions
    {
        // The camera's data component, added on first use as URP does.
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            UniversalAdditionalCameraData data = camera.gameObject.GetComponent<UniversalAdditionalCameraData>();
            if (data == null) data = camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
            return data;
        }
    }
}
