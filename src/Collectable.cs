/*
 * Ring or pickup that the drone collects by flying into it in sequence order. A trigger or
 * collision counts only when the ring's sequence equals DroneSettings.nextRingId and the mission
 * is not complete. Collecting hides the ring, advances nextRingId, reports to RacingController
 * when this client is main pilot, and raises OnCollect; CollecRemote collects the same way for
 * remote events.
 */
using Mapbox.Json;
using PathCreation;
using PathCreation.Examples;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Collectable : MonoBehaviour
{
    [SerializeField] private GameObject rendererObject;
    [SerializeField] private Color normalColor;
    [SerializeField] private Color highLightColor;
    public int type;

    public AudioClip collectClip;
    public AudioClip ringHitClip;
    public int objectId;
    public static event Action<Collectable> OnCollect = delegate { };

    public int sequence;
    private bool isCollected;
    public TMP_Text ringSequenceText;

    private Material myMaterial;

    private void Start()
    {
        if (rendererObject != null)
        {
            // Renderer.material gives this ring its own material copy, so emission changes affect
            // only this ring.
            myMaterial = rendererObject.GetComponent<Renderer>().material;
        }
    }   

    public void UpdateCollect()
    {
        if (rendererObject != null)
        {
            // Coroutines cannot start on an inactive object, so hidden rings skip the animation.
            if (gameObject.activeInHierarchy)
            {
              StartCoroutine(CollectAnimation());
            }
        }
    }
     /// <summary>
     /// Waits 1 s, flashes to the highlight colour over 0.1 s, holds for 2 s, then fades back over
     /// 1 s; the text and emission follow through UpdateColor.
     /// </summary>
     IEnumerator CollectAnimation()
    {
        yield return new WaitForSeconds(1f);
        LeanTween.color(rendererObject, highLightColor, 0.1f).setOnUpdateColor(UpdateColor);

        yield return new WaitForSeconds(2f);

        LeanTween.color(rendererObject, normalColor, 1f).setOnUpdateColor(UpdateColor);
    }

    void UpdateColor(Color color)
    {
        ringSequenceText.color = color;
        myMaterial.SetColor("_EmissionColor", color);
    }

    public void CollecRemote()
    {
        DoCollect();
        SoundManager.instance.PlayExplosion(collectClip,transform.position);
    }

    void DoCollect()
    {
        isCollected = true;
        // Type 0 collectables are never reported.
        if (DroneSettings.isMainPilot && type != 0)
        {
            RacingController.instance.RingCollected(objectId, sequence);

        }
        gameObject.SetActive(false);

        DroneSettings.nextRingId++;
        OnCollect?.Invoke(this);
    }


    private void OnTriggerEnter(Collider other)
    {
        //if used as trigger
        if (sequence != DroneSettings.nextRingId || GameStateManager.instace.isMissionCompleted)
            return;
        
        if (other.tag == "Player" && !isCollected)
        {
            DoCollect();
            SoundManager.instance.PlayExplosion(collectClip, transform.position);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        //if used as collider
        if (sequence != DroneSettings.nextRingId || GameStateManager.instace.isMissionCompleted)
            return;

        UnityEngine.Debug.Log("collision "+collision.collider.name);
        // The collision path also calls UpdateShield with 0.5 on all four sides and queues a
        // ring-hit warning.
        if (collision.collider.tag == "Player" && !isCollected)
        {
            DoCollect();
            SoundManager.instance.PlaySFX(ringHitClip, transform.position);            

            RacingController.instance.UpdateShield("front", 0.5f);
            RacingController.instance.UpdateShield("back", 0.5f);
            RacingController.instance.UpdateShield("left", 0.5f);
            RacingController.instance.UpdateShield("right", 0.5f);

            WarningMessages.Instance.AddMessage(DroneMessage.RingHit);
        }
    }
}
