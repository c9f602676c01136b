/*
 * Mirrors each live energy ball as a marker on a flat radar. Markers are reused by index, new ones
 * are made as the ball count grows, and extra ones are destroyed when it shrinks.
 */
using System.Collections.Generic;
using UnityEngine;

public class ARObjectsRadar : MonoBehaviour
{
    [SerializeField] GameObject ballPrefab;
    List<Transform> ballList = new List<Transform>();

    public float factor = 0.00053333334f;

    private void Update()
    {
        var balls = ClientARObjectManager.instance.enegyBalls;

        int i = 0;
        for (; i < balls.Count; i++)
        {
            if(ballList.Count <= i)
            {
                Transform t = Instantiate(ballPrefab, transform).transform;
                ballList.Add(t);
                t.SetParent(transform);
            }
            var ballPos = CockpitLoader.instance.virtualCamera.transform.InverseTransformPoint(balls[i].transform.position);
            // The position is taken in the camera's local space with the height dropped, then
            // scaled, so a ball 1000 units ahead lands about 0.53 units forward.
            ballPos.y = 0;
            ballList[i].localPosition = ballPos * factor;
        }

        if (i < ballList.Count)
        {
            int last = i;
            for (; i < ballList.Count; i++)
            {
                Destroy(ballList[i].gameObject);
            }
            ballList.RemoveRange(last, ballList.Count - last);
        }
    }
}
