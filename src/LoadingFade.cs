/*
 * Holds the 3D and 2D loading canvas groups and the 2D loading text, exposed through a static
 * instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingFade : MonoBehaviour
{
   
    public CanvasGroup loadingGroup3d;
    public CanvasGroup loadingGroup2d;
    public Text loading2dText;

 public static LoadingFade Instance;

 private void Awake() {
    Instance = this;
 }
}
