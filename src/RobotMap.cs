/*
 * Moves a map arrow toward the robot's reported position. Each robotPositionUpdate scales x and y
 * into a target on the local plane, and Update lerps a fifth of the way toward it per frame.
 */
using UnityEngine;

public class RobotMap : MonoBehaviour
{
    public Transform arrow;
    public Vector3 targetPosition = Vector3.zero;
    public float scaleX = 50.00f;
    public float scaleY = 50.00f;

    private void Start()
    {
        RemoteObjectEvents.robotPositionUpdate += RobotPositonUpdate;
    }

    private void OnDestroy()
    {
        RemoteObjectEvents.robotPositionUpdate -= RobotPositonUpdate;
    }


    private void Update()
    {
        arrow.localPosition = Vector3.Lerp(arrow.localPosition, targetPosition, 0.2f);
    }

    void RobotPositonUpdate(float[] pos)
    {
        targetPosition.Set(pos[0]*scaleX, pos[1]*scaleY,0);
    }
}
