/*
 * Puts the GameStateManager.instace logo texture on this mesh's material, or hides the object when
 * there is none.
 */
using UnityEngine;

public class LogoMesh : MonoBehaviour
{
    private void Awake()
    {
        if(GameStateManager.instace.logoTexture != null)
        {
            GetComponent<MeshRenderer>().material.mainTexture = GameStateManager.instace.logoTexture;
            return;
        }
        gameObject.SetActive(false);
    }
}
