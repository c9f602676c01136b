// Stand-in for Unity's UI module (CanvasGroup, RectTransformUtility) (headless): holds group settings and does the rect math.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public static class RectTransformUtility
    {
        // Casts the screen point (from the camera, or straight ahead when there is none, as for an overlay canvas)
        // onto the rect's plane and gives the point in the rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, 0f), Vector3.forward);
            Vector3 planeNormal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, planeNormal);
            if (Mathf.Abs(denom) < 1e-6f)
                return false;
            float distance = Vector3.Dot(rect.position - ray.origin, planeNormal) / denom;
            if (distance < 0f)
                return false;
            localPoint = rect.InverseTransformPoint(ray.GetPoint(distance));
            return true;
        }
    }
}
