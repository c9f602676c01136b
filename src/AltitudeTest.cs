/*
 * Scrolling altitude ladder. The target climbs one unit per second and the shown value eases
 * toward it while the panel shifts down to match. Rungs are recycled from one end of the list to
 * the other, so a fixed set of items covers any altitude.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// One rung, holding its rect, its label and the ladder value it marks, with one unit shown as 100.
/// </summary>
[System.Serializable]
public class LaderItem
{
    public RectTransform rectTrans;
    public Text text;
    public float itemValue;
}

public class AltitudeTest : MonoBehaviour
{
    public List<LaderItem> values;
    public Text currentValueText;
    public RectTransform panelTrans;

    public float targetValue;
    public float currentValue;
    float previousValue;

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < values.Count; i++)
        {
            values[i].itemValue = i;
            // Rung i sits i units up and is labelled i times 100, so rung 3 reads - 300.
            values[i].rectTrans.anchoredPosition = new Vector2(0.045f, i);
            values[i].text.text = "- " + (i * 100).ToString();
        }
    }

    // Update is called once per frame
    void Update()
    {
        targetValue += Time.deltaTime;
        // Closes 20% of the remaining gap each frame, so the display lags behind the target.
        currentValue = Mathf.Lerp(currentValue, targetValue, 0.2f);
        panelTrans.anchoredPosition = new Vector2(0, -currentValue);
        currentValueText.text = ((int)(currentValue * 100f)).ToString();

        // A rung more than 3 units below the current value moves just above the top rung, and the
        // mirror check below moves a top rung more than 2 units above to just under the bottom.
        if (values[0].itemValue < currentValue - 3f)
        {
            var val = values[0];
            val.itemValue = values[values.Count - 1].rectTrans.anchoredPosition.y + 1;
            val.text.text = "- " + ((int)val.itemValue * 100).ToString();
            val.rectTrans.anchoredPosition = new Vector2(0.045f, val.itemValue);
            values.RemoveAt(0);
            values.Add(val);
        }

        if (values[values.Count - 1].itemValue > currentValue + 2f)
        {
            var val = values[values.Count - 1];
            val.itemValue = values[0].rectTrans.anchoredPosition.y - 1;
            val.text.text = "- " + ((int)val.itemValue * 100).ToString();
            val.rectTrans.anchoredPosition = new Vector2(0.045f, val.itemValue);
            values.RemoveAt(values.Count - 1);
            values.Insert(0, val);
        }

        previousValue = currentValue;
    }
}
