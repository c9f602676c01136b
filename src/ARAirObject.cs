/*
 * Spins its object about its own up axis at speed degrees per second.
 */
using UnityEngine;

public class ARAirObject : MonoBehaviour
{
    public int speed = 40;
    
    void Update()
    {
        transform.Rotate(Vector3.up * Time.deltaTime * speed);
    }
}
