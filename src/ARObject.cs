/*
 * Networked damageable target. Local damage changes health, broadcasts it as an ARHealth public
 * message and raises OnHealthUpdate, while remote updates only set health. Both paths then refresh
 * the display, which destroys the object once health drops below zero.
 */
using System;
using UnityEngine;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Core;


public class ARObject : MonoBehaviour, IDamageable
{
    public static event Action<int> OnDestroyed = delegate { };
    public static event Action<ARObject> OnHealthUpdate = delegate { };
    
    public GameObject hightlightObject;
    public GameObject targetObject;

    Material myMaterial;

    public int objectID;
    public int health = 100;
    [HideInInspector] public float fire_rate;
    public float detection_distance = 200;

    // temporay variables to act as object was attacked recently
    public float hitTimeStamp;

    private void Start()
    {
        if (targetObject != null)
        {
            myMaterial = targetObject.GetComponent<Renderer>().material;
        }
        DisplayHealth();
    }

    public void UpdateHealthRemote(int val)
    {
        health = val;
        DisplayHealth();
    }
    public virtual void TakeDamage(int val)
    {
        // Adds val, so a negative value lowers health, and the new total is sent together with
        // objectID.
        health += val;
        ISFSObject obj = new SFSObject();
        obj.PutInt("health", health);
        obj.PutInt("objectID", objectID);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("ARHealth", obj));
        DisplayHealth();
        OnHealthUpdate(this);
        // ARObjectSilo reads this so the object fires back during the cooldown after a hit.
        hitTimeStamp = Time.time;
    }

    private void DisplayHealth()
    {
        if (health < 0)
        {
            OnDestroyed(objectID);
            Destroy(gameObject);
        }
        else
        {
            // Health 57 gives index 5, and health 100 or more keeps the current color; health 0
            // still counts as alive.
            int index = health / 10;
            if (index < 10 && myMaterial != null)
                myMaterial.SetColor("_EmissionColor", ClientARObjectManager.instance.colors[index]);
        }

    }
}
