/*
 * At start, schedules an explosion at the current position and the object's own destruction after
 * targetTime seconds, three by default.
 */
using UnityEngine;

public class BulletNoTarget : MonoBehaviour
{
    [SerializeField] private GameObject explosion;
    [SerializeField] private float targetTime = 3;

    private void Start()
    {
        Invoke("DestroyNow", targetTime);        
    }

    void DestroyNow()
    {
        Instantiate(explosion, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
