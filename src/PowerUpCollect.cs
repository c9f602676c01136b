using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fill bar for a shield or a collected power-up.
/// </summary>
public class PowerUpCollect : MonoBehaviour
{
    [SerializeField] private Image fillImage;

    /// <summary>
    /// Value from 0 (empty) to 1 (full).
    /// </summary>
    public void UpdateFill(float value)
    {
        fillImage.fillAmount = value;
    }
}
