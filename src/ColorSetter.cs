/*
 * Applies one color to every material in the assigned array, and does nothing when the array is
 * unset.
 */
using UnityEngine;

public class ColorSetter : MonoBehaviour
{
    public Material[] materials;

    public void SetColor(Color color)
    {
        if (materials != null)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i].color = color;
            }
        }
    }
}
