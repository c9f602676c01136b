/*
 * Attaches one JsonUI.ButtonItem to its GameObject as a public field.
 */
using UnityEngine;

public class ButtonLink : MonoBehaviour
{
    public JsonUI.ButtonItem item;
}
