using UnityEngine;

/// <summary>
/// Holds a video player prefab and no behaviour.
/// </summary>
public class ControlRoomVideoManager : MonoBehaviour
{
    [SerializeField]
    private GameObject videoPlayerPrefab;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
