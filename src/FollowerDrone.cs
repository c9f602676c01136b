/*
 * Feeds follower-drone pose events from SmartfoxManager into DroneTransform's smoothing,
 * subscribing in Start and unsubscribing in OnDestroy.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using UnityEngine;

public class FollowerDrone : DroneTransform
{
    void Start()
    {
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.screenAngleFollower += this.UpdateScreenAngle;
            SmartfoxManager.instance.updateMapPositionFollower += this.UpdateHaverSine;
            SmartfoxManager.instance.onTakeOff += this.OnTakeOff;
        }
    }

    void OnDestroy()
    {
        // The static event is removed even when no manager instance exists.
        SmartfoxManager.screenAngleFollower -= this.UpdateScreenAngle;
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.instance.updateMapPositionFollower -= this.UpdateHaverSine;
            SmartfoxManager.instance.onTakeOff -= this.OnTakeOff;
        }
    }
}
