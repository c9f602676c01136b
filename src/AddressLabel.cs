/*
 * Shows a text label at a given local position and hides it once five seconds pass without another
 * SetLabel call.
 */
using UnityEngine;
using TMPro;

public class AddressLabel : MonoBehaviour
{
    public TMP_Text addressText;
    float timeStamp;
    public void SetLabel( Vector3 pos , string str)
    {
        addressText.text = str;
        transform.localPosition = pos;
        timeStamp = Time.time;
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if(Time.time - timeStamp > 5)
        {
            gameObject.SetActive(false);
        }
    }
}
