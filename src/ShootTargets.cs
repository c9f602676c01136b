/*
 * Fires missiles, flares and lasers from the main drone and tells the room about each shot. Update
 * fires when a VR index trigger is pressed and the hand's ray hits the cockpit video screen. The
 * gamepad input events call ShootMissiles, ShootFlares and ShootLasers, aimed through
 * GetDirection. Both paths end in ShootWeapon, which spawns the prefab, applies weapon settings,
 * homes on currentTarget if set and sends a shoot message. The two FindObjectToShoot methods
 * raycast to choose and highlight currentTarget.
 */
using MissileBehaviours.Controller;
using MissileBehaviours.Misc;
using MissileBehaviours.UiGrip;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.InputSystem;

public class ShootTargets : MonoBehaviour
{
    [SerializeField]
    private GameObject bulletPrefab;
    [SerializeField]
    private GameObject lazer;
    [SerializeField]
    private GameObject flarePrefab;
    [SerializeField]
    private Transform emptyTarget;


    [SerializeField]
    private GameObject debug;

    /// <summary>
    /// Set by a FindObjectToShoot method; at most one object is highlighted at a time, and
    /// ShootWeapon consumes it.
    /// </summary>
    private ARObject currentTarget;

    private float objectSelectTime;

    Transform shootingTransform;
    Transform handTransform;

    /// <summary>
    /// Set by a trigger press in Update and cleared further down in the same call.
    /// </summary>
    private bool shoot = false;
    /// <summary>
    /// Input handlers are added before the race-mode check, so they stay subscribed while the
    /// object is deactivated; OnDestroy removes them.
    /// </summary>
    void Start()
    {
        handTransform = XRManager.Instance.rightHand;
        shootingTransform = GameStateManager.instace.mainDrone;
        RalveLixInputManager.LeftTrigger += ShootMissiles;
        RalveLixInputManager.LeftShoulder += ShootFlares;
        RalveLixInputManager.RightTrigger += ShootLasers;
      
        if (!GameStateManager.IsRaceMode)
            gameObject.SetActive(false);

    }
    private void OnDestroy()
    {
        RalveLixInputManager.LeftTrigger -= ShootMissiles;
        RalveLixInputManager.LeftShoulder -= ShootFlares;
        RalveLixInputManager.RightTrigger -= ShootLasers;
      
    }

    void Update()
    {
        // No VR shooting before take-off, after mission completion, outside mission mode or for
        // observers.
        if (!SmartfoxManager.instance.isTakeOff || GameStateManager.instace.isMissionCompleted || GameStateManager.gameMode != GameStateManager.MissionMode || DroneSettings.isObserver)
            return;

        // The left trigger is tested first, so if both are pressed in one frame the left hand
        // aims.
        if (XRManager.Instance.GetLeftDown(XRManager.Button.PrimaryIndexTrigger))
        {
            shoot = true;
            handTransform = XRManager.Instance.leftHand;
        }
        else if(XRManager.Instance.GetRightDown(XRManager.Button.PrimaryIndexTrigger))
        {
            shoot = true;
            handTransform = XRManager.Instance.rightHand;
        }

       
        Vector3 targetDir = Vector3.zero;


        if (shoot)
        {
            Debug.Log(" not PC");
 
            Vector3 pos = handTransform.position;
            Vector3 dir = handTransform.forward;

            Vector3 rayTargetPos = Vector3.zero;
            bool found = false;

            RaycastHit hit;
            // Casts 10 units along the hand with mask 65536, which has only layer 16 set; only a
            // hit tagged screen gives an aim.
            if (Physics.Raycast(pos, dir, out hit, 10f, 65536))
            {
                if (hit.collider.tag == "screen")
                {

                    // The hit's place on the video screen, from 0 to 1 across it, gives the virtual
                    // camera's ray.
                    Vector2 localHitPos = (Vector2)CockpitController.instance.videoScreen.InverseTransformPoint(hit.point);
                    targetDir = GameStateManager.instace.virtualCamera.GetComponent<Camera>().ViewportPointToRay(Rect.PointToNormalized(CockpitController.instance.videoScreen.rect, localHitPos)).direction;
                    Vector3 screenPos = localHitPos;
                    found = true;
                }
            }

            // Missiles and flares fire only if GetMissile or GetFlare returns true; any other
            // selection fires the laser with no such check. ShootWeapon broadcasts the current
            // selection as the weapon type.
            if(found)
            {
                WeaponSettings weaponSettings = ClientARObjectManager.instance.GetWeaponSettings(WeaponSelection.instance.weaponSelected);
                if(WeaponSelection.instance.weaponSelected == WeaponType.Missile)
                {
                    if (!WeaponSelection.instance.GetMissile())
                        return;
                    SoundManager.instance.PlayShoot(ClientARObjectManager.instance.missileClip);
                    ShootWeapon(WeaponType.Missile, bulletPrefab, targetDir);
                    
                }
                else if(WeaponSelection.instance.weaponSelected == WeaponType.Flare)
                {
                    if (!WeaponSelection.instance.GetFlare())
                        return;
                    SoundManager.instance.PlayShoot(ClientARObjectManager.instance.flareClip);
                    ShootWeapon(WeaponType.Flare, flarePrefab, targetDir);
                    
                }
                else
                {
                    SoundManager.instance.PlayShoot(ClientARObjectManager.instance.laserClip);
                    ShootWeapon(WeaponType.Lazer, lazer, targetDir);
                    
                }


            }
        }

        shoot = false;

        // Accumulates frame time and restarts from zero once it reaches 0.1 s.
        objectSelectTime += Time.deltaTime;
        if (objectSelectTime < 0.1f)
        {
            return;
        }
        
        objectSelectTime = 0;
    }

    /// <summary>
    /// Converts a world point on the video screen into its 0 to 1 place on the screen rect and asks
    /// the virtual camera for the ray through it. When left-stick movement is on, the drone's
    /// forward is returned and the point is ignored.
    /// </summary>
    Vector3 GetDirection(Vector3 screenPos)
    {
        Vector2 localHitPos = (Vector2)CockpitController.instance.videoScreen.InverseTransformPoint(screenPos);
        if (!RalveLixInputManager.leftStickMovementEnable)
        {
            return GameStateManager.instace.virtualCamera.GetComponent<Camera>().ViewportPointToRay(Rect.PointToNormalized(CockpitController.instance.videoScreen.rect, localHitPos)).direction;
        }
        else
            return shootingTransform.forward;


    }

    /// <summary>
    /// Gamepad missile shot: the VR gates plus free flight and tourism mode, then an ammo check.
    /// The selection is set and sent before ShootWeapon, because ShootWeapon broadcasts
    /// weaponSelected as the weapon type.
    /// </summary>
    void ShootMissiles()
    {
        Debug.Log("missile shoot");
        if (!SmartfoxManager.instance.isTakeOff || GameStateManager.instace.isMissionCompleted || DroneSettings.freeFlight || GameStateManager.gameMode == GameStateManager.TourismMode || DroneSettings.isObserver)
            return;

        if (!WeaponSelection.instance.GetMissile())
            return;

        Vector3 targetDir = GetDirection(GamePadCursor.CursorPosition);

        WeaponSelection.instance.weaponSelected = WeaponType.Missile;
        WeaponSelection.instance.sendSelectedWeapon();
        SoundManager.instance.PlayShoot(ClientARObjectManager.instance.missileClip);
        ShootWeapon(WeaponType.Missile, bulletPrefab, targetDir);
    }


    /// <summary>
    /// Same sequence as ShootMissiles for flares, except the sound plays before the selection is
    /// set.
    /// </summary>
    void ShootFlares()
    {
        if (!SmartfoxManager.instance.isTakeOff || GameStateManager.instace.isMissionCompleted || DroneSettings.freeFlight || GameStateManager.gameMode == GameStateManager.TourismMode || DroneSettings.isObserver)
            return;

        if (!WeaponSelection.instance.GetFlare())
            return;

        Vector3 targetDir = GetDirection(GamePadCursor.CursorPosition);
        SoundManager.instance.PlayShoot(ClientARObjectManager.instance.flareClip);
        WeaponSelection.instance.weaponSelected = WeaponType.Flare;

        WeaponSelection.instance.sendSelectedWeapon();
        ShootWeapon(WeaponType.Flare, flarePrefab, targetDir);
    }

    /// <summary>
    /// Lasers have no ammo check and fire whenever the gates pass.
    /// </summary>
    void ShootLasers()
    {
        if (!SmartfoxManager.instance.isTakeOff || GameStateManager.instace.isMissionCompleted || DroneSettings.freeFlight || GameStateManager.gameMode == GameStateManager.TourismMode || DroneSettings.isObserver)
            return;

        Vector3 targetDir = GetDirection(GamePadCursor.CursorPosition);
        WeaponSelection.instance.weaponSelected = WeaponType.Lazer;
        SoundManager.instance.PlayShoot(ClientARObjectManager.instance.laserClip);
        WeaponSelection.instance.sendSelectedWeapon();
        ShootWeapon(WeaponType.Lazer, lazer, targetDir);
    }

    /// <summary>
    /// Spawns the projectile 2.165 units below the drone facing targetDir. It applies
    /// ClientARObjectManager's settings for this weapon: scale, launch force, lifetime, mass and
    /// drag. Gravity is switched on only when gravity_on_off is 1; otherwise the prefab's own
    /// setting stays.
    /// </summary>
    void ShootWeapon(WeaponType weapon, GameObject prefab, Vector3 targetDir)
    {
        WeaponSettings weaponSettings = ClientARObjectManager.instance.GetWeaponSettings(weapon);
        GameObject instance = Instantiate(prefab, shootingTransform.position - new Vector3(0, 2.165f, 0), Quaternion.LookRotation(targetDir));

        instance.transform.localScale = Vector3.one * DroneSettings.objectScaleMultiplider;
        instance.GetComponent<MissileController>().Force = weaponSettings.initial_speed;
        instance.GetComponent<DestroyAfterTime>().time = weaponSettings.lifetime_seconds;
       

        Rigidbody rb = instance.GetComponent<Rigidbody>();
        rb.mass = weaponSettings.object_mass;
        rb.drag = weaponSettings.drag_force;
        if(weaponSettings.gravity_on_off == 1)
        {
            rb.useGravity = true;
        }
        // A chosen target makes the projectile home on it. The highlight is then removed and the
        // target cleared, so each target serves one shot.
        if (currentTarget != null)
        {
            instance.GetComponent<MissileController>().Target = currentTarget.transform;
            currentTarget.hightlightObject.SetActive(false);
            currentTarget = null;
        }

        // Tell all clients in this room about the shot
        if (SmartfoxManager.instance.myRoom != null)
        {
            ISFSObject request = new SFSObject();

            // The message carries the drone position rather than the lowered spawn point, plus the
            // aim direction; targetobjectId is always -1.
            request.PutFloat("px", shootingTransform.position.x);
            request.PutFloat("py", shootingTransform.position.y);
            request.PutFloat("pz", shootingTransform.position.z);

            request.PutFloat("vx", targetDir.x);
            request.PutFloat("vy", targetDir.y);
            request.PutFloat("vz", targetDir.z);

            request.PutInt("targetobjectId", -1);
            request.PutInt("weaponType", (int)WeaponSelection.instance.weaponSelected);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("shoot", request));
        }
    }

    /// <summary>
    /// Gunner targeting casts up to 10000 units from the hand on layer 8. A hit tagged arobject
    /// becomes the highlighted target, replacing any earlier one; any other result clears it.
    /// </summary>
    void FindObjectToShootGunner()
    {
        RaycastHit hit;
        if (Physics.Raycast(handTransform.position, handTransform.forward, out hit, 10000f, 1 << 8))
        {
            if (hit.collider.tag == "arobject" )
            {

                ARObject tObject = hit.collider.GetComponent<ARObject>();
                if (currentTarget != tObject)
                {
                    if (currentTarget != null)
                    {
                        currentTarget.hightlightObject.SetActive(false);
                    }

                    currentTarget = tObject;
                    currentTarget.hightlightObject.SetActive(true);
                }
            }
            else
            {
                if (currentTarget != null)
                {
                    currentTarget.hightlightObject.SetActive(false);
                    currentTarget = null;
                }
            }
        }
        else
        {

            if (currentTarget != null)
            {
                currentTarget.hightlightObject.SetActive(false);
                currentTarget = null;
            }
        }
    }

    /// <summary>
    /// Screen-based targeting needs a 10 unit ray from the hand on layer 11 to hit the screen. The
    /// hit point minus a fixed offset, turned by the drone's yaw, is cast from the drone to pick or
    /// clear the target.
    /// </summary>
    void FindObjectToShoot()
    {
        RaycastHit hit;
        if (Physics.Raycast(handTransform.position, handTransform.forward, out hit, 10f, 1 << 11))
        {
            if (hit.collider.tag == "screen")
            {
                Vector3 localHitPos = hit.collider.transform.InverseTransformPoint(hit.point);

                Vector3 dir = hit.point - new Vector3(0.354f, 0.165f, -0.197f);

                float yawRad = shootingTransform.eulerAngles.y * Mathf.Deg2Rad;
                float cos = Mathf.Cos(yawRad);
                float sin = Mathf.Sin(yawRad);
                // Rotates (x, z) about the Y axis by the yaw, as Quaternion.Euler(0, yaw, 0)
                // would. Example: yaw 90 turns (0, 0, 1) into (1, 0, 0).
                float xcog = dir.x * cos + dir.z * sin;
                float zcog = -dir.x * sin + dir.z * cos;
                dir.x = xcog;
                dir.z = zcog;
                // This cast has no distance limit and uses the default layer mask, so the nearest
                // such collider decides.
                if (Physics.Raycast(shootingTransform.position, dir, out hit))
                {
                    if (hit.collider.tag == "arobject")
                    {

                        ARObject tObject = hit.collider.GetComponent<ARObject>();
                        if (currentTarget != tObject)
                        {
                            if (currentTarget != null)
                            {
                                currentTarget.hightlightObject.SetActive(false);
                            }

                            currentTarget = tObject;
                            currentTarget.hightlightObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (currentTarget != null)
                        {
                            currentTarget.hightlightObject.SetActive(false);
                            currentTarget = null;
                        }
                    }

                }
                else
                {
                    if (currentTarget != null)
                    {
                        currentTarget.hightlightObject.SetActive(false);
                        currentTarget = null;
                    }
                }
                // Editor debug lines show the turned ray and the hand ray.
                Debug.DrawLine(shootingTransform.position, shootingTransform.position + dir * 1000);
            }
            else
            {
                if (currentTarget != null)
                {
                    currentTarget.hightlightObject.SetActive(false);
                    currentTarget = null;
                }
            }
            Debug.DrawLine(handTransform.position, handTransform.position + handTransform.forward * 200);
        }

    }
}
