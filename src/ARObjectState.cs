/*
 * Plain data holder for a destroyed flag and health, starting undestroyed at 100.
 */
using UnityEngine;

public class ARObjectState
{
    public bool isDestroyed = false;
    public int health = 100;
}
