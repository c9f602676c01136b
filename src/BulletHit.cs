using UnityEngine;

public class BulletHit : MonoBehaviour
{
    public Vector3 direction;

    private void OnCollisionEnter(Collision collision)
    {
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        // Moves at 100 units per second along direction, which is not normalised here.
        transform.position += direction * Time.deltaTime * 100;
    }
}
