/*
 * Drives one drone marker from its RemoteDroneData. It eases position and rotation toward the
 * latest target, shows the rank, refreshes the distance to the next ring, hides itself after 5 s
 * without a new timestamp, and flashes its label colours when a ring is collected.
 */
using Sfs2X.Entities.Data;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VirtualDroneControl : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer bgRenderer;
    [SerializeField]
    Color highLightColor;
    [SerializeField]
    Color normalColor;
    public TMP_Text droneNameText;
    public TMP_Text dronePosText;
    [HideInInspector]
    public RemoteDroneData droneData;

    public Renderer droneRenderer;

    public void UpdateCollect()
    {
        // Coroutines cannot start on an inactive object, so hidden markers skip the effect.
        if (this.gameObject.activeSelf)
        {
            StartCoroutine(CollectAnimation());
        }
    }

    IEnumerator CollectAnimation()
    {
        // After 1 s the colours switch to the highlight over 0.1 s, hold for about 2 s, then fade
        // back over 1 s.
        yield return new WaitForSeconds(1f);
        LeanTween.value(gameObject, normalColor, highLightColor, 0.1f).setOnUpdateColor(UpdateColor);
        yield return new WaitForSeconds(2f);
        LeanTween.value(gameObject, highLightColor, normalColor, 1f).setOnUpdateColor(UpdateColor);
    }

    void UpdateColor(Color color)
    {
        droneNameText.color = color;
        dronePosText.color = color;
        bgRenderer.color = color;
    }


    private void Update()
    {
        // Once deactivated, Update stops running, so the marker stays hidden until something
        // reactivates it.
        if(Time.time - droneData.timeStamp > 5f)
        {
            this.gameObject.SetActive(false);
        }
        // lerpTime grows by deltaTime from 0, so motion lasts about a second after each reset.
        // After that, the rank text and distance also stop updating.
        if (droneData.lerpTime > 1)
            return;
        droneData.lerpTime += Time.deltaTime;
        transform.localPosition = Vector3.Lerp(droneData.StartPos, droneData.TargetPos, droneData.lerpTime);
        transform.localRotation = Quaternion.Lerp(transform.localRotation, droneData.TargetRot, droneData.lerpTime);
        dronePosText.text = droneData.pos.ToString();
        Collectable refRing = ClientARObjectManager.instance.GetRing(droneData.sequence);
        if (refRing != null)
        {
            droneData.ditanceToNextRing = Vector3.Distance(transform.localPosition,refRing.transform.localPosition);
        }
    }
}
