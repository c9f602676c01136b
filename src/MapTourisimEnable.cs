using UnityEngine;

public class MapTourisimEnable : MonoBehaviour
{
    public GameObject mapNormal, mapTourisim;
    // Start is called before the first frame update
    void Start()
    {
        // Mode "3" swaps in the tourism map. In any other mode both objects keep their scene
        // state.
        if(GameStateManager.gameMode == GameStateManager.TourismMode)
        {
            mapTourisim.SetActive(true);
            mapNormal.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
