/*
 * A list row that shows a serial number, name and id texts plus four status images, remembers its
 * item type and room id, and tints every background image gray when selected and white otherwise.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ControlListItem : MonoBehaviour
{
    [SerializeField]
    private Image[] bg;
    public TMP_Text snText;
    public TMP_Text id;
    public TMP_Text itemName;

    public Image status1;
    public Image status2;
    public Image status3;
    public Image status4;

    /// <summary>
    /// Equal to the key under which the control room stores this row in its items table.
    /// </summary>
    public int sn;
    public ItemType type;
    public int roomId;

    private Color selectedColor = Color.gray;
    private Color normalColor = Color.white;

    public void SetSelected(bool enable)
    {
        if (enable)
        {
            foreach (Image img in bg)
            {
                img.color = selectedColor;
            }
        }
        else
        {
            foreach (Image img in bg)
            {
                img.color = normalColor;
            }
        }
    }
}
