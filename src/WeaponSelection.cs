/*
 * Tracks the selected weapon for two pilots, plus missile and flare ammunition and reloads. Clicks
 * on the three toggles, or ChangeWeapon, set weaponSelected, store it on the left or right side by
 * DroneSettings.isMainPilot and send it as a SelectedWeapon public message. ReceiveSelectedWeapon
 * applies incoming choices. UpdateWeapons then redraws the toggles and moves the left and right
 * dots. GetMissile and GetFlare spend salvo counts and start timed reloads, which Update advances
 * and refills from ClientARObjectManager.
 */
using DroneVR.Events;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;


public class WeaponSelection : MonoBehaviour
{
    /// <summary>
    /// This is the local pilot's choice; the Left and Right fields hold the choice of each side,
    /// which the UI shows.
    /// </summary>
    public WeaponType weaponSelected = WeaponType.Lazer;
    public WeaponType weaponSelectedLeft = WeaponType.Lazer;
    public WeaponType weaponSelectedRight = WeaponType.Lazer;
    [SerializeField] Toggle laserSelect;
    [SerializeField] Toggle missileSelect;
    [SerializeField] Toggle flareSelect;
    [SerializeField] Slider missileSalvoSlider;
    [SerializeField] Text missileSalvoText;
    public int missileSolvo;
    /// <summary>
    /// True while a missile reload runs; Update advances it, and GetMissile hands out nothing
    /// meanwhile.
    /// </summary>
    bool missileloding = false;
    [SerializeField] Slider flareSalvoSlider;
    [SerializeField] Text flareSalvoText;
    public int flareSolvo;
    bool flareloding = false;

    /// <summary>
    /// Seconds elapsed in the current reload, reset to zero when GetMissile or GetFlare starts one.
    /// </summary>
    float flareLoadingTime = 0;
    float missileLoadingTime = 0;

    public RectTransform leftDot;
    public RectTransform rightDot;

    /// <summary>
    /// Awake sets this to the latest instance, giving other code static access.
    /// </summary>
    public static WeaponSelection instance;

    void Awake()
    {
        instance = this;
        // EventTriggers are added at runtime so that a pointer click on each toggle calls its
        // selection method.
        var lazer = laserSelect.gameObject.AddComponent<EventTrigger>();
        lazer.triggers.Add(Util.CreateEntry(EventTriggerType.PointerClick, OnLaserSelected));
        var missil = missileSelect.gameObject.AddComponent<EventTrigger>();
        missil.triggers.Add(Util.CreateEntry(EventTriggerType.PointerClick, OnMissileSelected));
        var flare = flareSelect.gameObject.AddComponent<EventTrigger>();
        flare.triggers.Add(Util.CreateEntry(EventTriggerType.PointerClick, OnFlareSelected));
        SmartfoxManager.instance.updateSelectedWeapon += ReceiveSelectedWeapon;
    }

    private void OnDestroy()
    {
        SmartfoxManager.instance.updateSelectedWeapon -= ReceiveSelectedWeapon;
    }

    private void Update()
    {
        if (missileloding)
        {
            missileLoadingTime += Time.deltaTime;
            // Reload progress over the missile loading time. For example, with a loading time of 4
            // and 1 second elapsed, the slider shows 0.25.
            missileSalvoSlider.value = missileLoadingTime / ClientARObjectManager.instance.missileLoadingTime;
            // Once the elapsed time reaches the loading time, the reload ends, the salvo refills
            // to ClientARObjectManager's size and the slider keeps its last value.
            if (missileLoadingTime >= ClientARObjectManager.instance.missileLoadingTime)
            {
                missileloding = false;
                missileSolvo = ClientARObjectManager.instance.missileSalvo;
                missileSalvoText.text = missileSolvo.ToString();
            }
        }
        if (flareloding)
        {
            flareLoadingTime += Time.deltaTime;
            // Flares follow the same reload steps, using the flare loading time and salvo size.
            flareSalvoSlider.value = flareLoadingTime / ClientARObjectManager.instance.flareLoadingTime;
            if (flareLoadingTime >= ClientARObjectManager.instance.flareLoadingTime)
            {
                flareloding = false;
                flareSolvo = ClientARObjectManager.instance.flareSalvo;
                flareSalvoText.text = flareSolvo.ToString();
            }
        }
    }

    public void OnLaserSelected() {
        if (DroneSettings.isObserver)
            return;

        weaponSelected = WeaponType.Lazer;
        // UpdateWeapons, reached through sendSelectedWeapon, clears all toggles and turns on those
        // for both sides' choices, so this setting does not last on its own.
        laserSelect.isOn = true;
        sendSelectedWeapon();
        SoundManager.instance.PlayButtonClick();
    }

    public void OnMissileSelected() {
        if (DroneSettings.isObserver)
            return;

        weaponSelected = WeaponType.Missile;
        missileSelect.isOn = true;
        sendSelectedWeapon();
        SoundManager.instance.PlayButtonClick();
    }

    public void OnFlareSelected() {
        if (DroneSettings.isObserver)
            return;

        weaponSelected = WeaponType.Flare;
        flareSelect.isOn = true;
        sendSelectedWeapon();
        SoundManager.instance.PlayButtonClick();
    }

    public void sendSelectedWeapon()
    {
        // The main pilot owns the left slot and the other pilot the right, and the isLeft field of
        // the message carries that side.
        if (DroneSettings.isMainPilot)
            weaponSelectedLeft = weaponSelected;
        else
            weaponSelectedRight = weaponSelected;

        ISFSObject data = new SFSObject();
        data.PutInt("Selected", (int)weaponSelected);
        data.PutBool("isLeft", DroneSettings.isMainPilot);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("SelectedWeapon", data));
        // The local display updates straight away, without waiting for any reply.
        UpdateWeapons();
    }

    public void ReceiveSelectedWeapon(ISFSObject sfso)
    {
        // The side is taken from isLeft, so a message naming this pilot's own side overwrites the
        // local choice too.
        if (sfso.GetBool("isLeft"))
            weaponSelectedLeft = (WeaponType)sfso.GetInt("Selected");
        else
         weaponSelectedRight = (WeaponType)sfso.GetInt("Selected");
        UpdateWeapons();
    }

    void UpdateWeapons()
    {
        // All three toggles are cleared first, then one is turned on per side; if both sides share
        // a weapon, only that one toggle ends up on.
        laserSelect.isOn = false;
        missileSelect.isOn = false;
        flareSelect.isOn = false;
        Debug.Log(weaponSelectedLeft + "  weapon  " + weaponSelectedRight + "   " + DroneSettings.isMainPilot);
        WeaponSelectUI(weaponSelectedLeft, true);
        WeaponSelectUI(weaponSelectedRight, false);
    }

    void WeaponSelectUI(WeaponType type, bool left)
    {
        switch (type)
        {
            case WeaponType.Lazer:
                laserSelect.isOn = true;
                Vector2 pos = new Vector2();
                if (left)
                {
                    // Each weapon and side has its own fixed anchored x for the dot, and all
                    // positions share the same y.
                    pos.x = -615.4999f;
                    pos.y = 89.19999f;
                    leftDot.anchoredPosition = pos;
                }
                else
                {
                    pos.x = -265;
                    pos.y = 89.19999f;
                    rightDot.anchoredPosition = pos;
                }
                break;
            case WeaponType.Missile:
                missileSelect.isOn = true;
                pos = new Vector2();
                if (left)
                {
                    pos.x = -152;
                    pos.y = 89.19999f;
                    leftDot.anchoredPosition = pos;
                }
                else
                {
                    pos.x = 215;
                    pos.y = 89.19999f;
                    rightDot.anchoredPosition = pos;
                }
                break;
            case WeaponType.Flare:
                flareSelect.isOn = true;
                pos = new Vector2();
                if (left)
                {
                    pos.x = 325;
                    pos.y = 89.19999f;
                    leftDot.anchoredPosition = pos;
                }
                else
                {
                    pos.x = 690;
                    pos.y = 89.19999f;
                    rightDot.anchoredPosition = pos;
                }
                break;
        }
    }

    public bool GetMissile() {
        // During a reload, no missile is handed out and the count is left alone.
        if (missileloding)
            return false;

        // With ammunition left, one is taken and true is returned. A count of 1 returns true and
        // leaves 0, and the next call starts the reload and returns false.
        if (missileSolvo > 0) {
            missileSolvo--;
            missileSalvoText.text = missileSolvo.ToString();
            return true;
        }
        if (!missileloding) {
            // The reload starts from zero with the slider emptied.
            missileSalvoSlider.value = 0;
            missileLoadingTime = 0;
            missileloding = true;
        }
        return false;
    }

    public bool GetFlare() {
        if (flareloding)
            return false;

        if (flareSolvo > 0) {
            flareSolvo--;
            flareSalvoText.text = flareSolvo.ToString();
            return true;
        }
        if (!flareloding) {
            flareSalvoSlider.value = 0;
            flareLoadingTime = 0;
            flareloding = true;
        }
        return false;
    }

    public void ChangeWeapon(int val) {
        Debug.Log("Weapon Sel " + val + " " + weaponSelected.ToString());
        // Positive values step forward and negative values step back through the weapons, wrapping
        // at the ends, so forward from Flare gives Lazer. Zero keeps the weapon and only resends
        // it.
        if (val>0) {
            weaponSelected += 1;
            if (weaponSelected > WeaponType.Flare) {
                weaponSelected = WeaponType.Lazer;
            }
        } else if (val < 0) {
            weaponSelected -= 1;
            if (weaponSelected < WeaponType.Lazer) {
                weaponSelected = WeaponType.Flare;
            }
        }
        switch (weaponSelected) {
            case WeaponType.Lazer:
                laserSelect.isOn = true;
                break;
            case WeaponType.Missile:
                missileSelect.isOn = true;
                break;
            case WeaponType.Flare:
                flareSelect.isOn = true;
                break;
        }
        sendSelectedWeapon();
    }

    public void LoadSalvo() {
        // Both reloads start without resetting their elapsed times, so time already counted still
        // counts, and a timer left at or past its limit refills on the next Update.
        flareloding = true;
        missileloding = true;
    }

}
