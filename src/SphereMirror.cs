using UnityEngine;

public class SphereMirror : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Reading .mesh gives this object its own mesh copy, so the shared asset keeps its
        // original UVs.
        Vector2[] uvs = transform.GetComponent<MeshFilter>().mesh.uv;

        for (int i = 0; i < uvs.Length; i++)
        {
            // Flipping U mirrors the texture horizontally; V is left as it is.
            uvs[i] = new Vector2(1 - uvs[i].x, uvs[i].y);
        }

        transform.GetComponent<MeshFilter>().mesh.uv = uvs;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
