using MissileBehaviours.Triggers;
using UnityEngine;
using System;

/// <summary>
/// Fires when y position is less than zero. If attached to a missile and a new target is set, the missile will start monitoring the ground
/// again.
/// </summary>
public class OnGroundCollision : TriggerBase
{
    private bool isTriggerFired = false;
    /// <summary>
    /// Fires once, on the first LateUpdate below DroneSettings.groundLevel.
    /// </summary>
    void LateUpdate()
    {
        if(isTriggerFired)
        {
            return;
        }
        if (transform.position.y < DroneSettings.groundLevel)
        {
            FireTrigger(this, EventArgs.Empty);
            isTriggerFired = true;
        }
    }
}
