/*
 * Tilts a screen transform toward a pitch angle received from the Smartfox manager, easing from
 * the previous angle over one second in Update. Crossing pitch thresholds moves the map canvas and
 * emoji panel between an upper and a lower layout and toggles the header. A lock, toggled locally
 * and broadcast or set by incoming messages, freezes both the incoming angles and the easing.
 */
using UnityEngine;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Network;

public class ScreenRotation : MonoBehaviour
{
    [SerializeField]
    private float targetAngle;
    [SerializeField]
    private Transform screenTrans;
    [SerializeField]
    private Transform mapTrans;
    [SerializeField]
    private Transform mapCanvas;
    [SerializeField]
    private Transform emojiTrans;
    [SerializeField]
    private GameObject headerObject;

    [SerializeField]
    private float testIncreament;

    private float currentAngle;
    private float startAngle;
    private float time;

    private bool isMapUp=false;
    public static ScreenRotation instance;

    private bool isLocked=false;
    // Start is called before the first frame update
    void Start()
    {
        instance=this;
        SmartfoxManager.screenAngle+=UpdateScreenAngle;
        SmartfoxPublicMessages.OnScreenLock+=OnScreenLock;
    }

     void OnDestroy()
    {
        SmartfoxManager.screenAngle-=UpdateScreenAngle;
         SmartfoxPublicMessages.OnScreenLock-=OnScreenLock;
    }

    private void OnScreenLock(bool locked)
    {
        isLocked=locked;
    }

    public void ScreenLockClicked()
    {
        isLocked=!isLocked;
        SmartfoxManager.instance.sfsPublicMessages.sendScreenLock(isLocked);
    }

    public void UpdateScreenAngle(float angle,float pan,float roll, int roomId)
    {
        // pan, roll and roomId are ignored. Only a changed angle restarts the one-second ease,
        // starting from where the screen currently is.
        if(isLocked) return;
        if(targetAngle!=angle)
        {
            startAngle=currentAngle;
            targetAngle=angle;
            time=0;
        }

        // The gap between -12 and -10 stops the layout from flipping back and forth when the angle
        // hovers near one threshold; for example, -11 keeps whichever layout is active.
        if(targetAngle<-12 && !isMapUp)
        {
            isMapUp=true;
            emojiTrans.localRotation=Quaternion.Euler(57.82f,0,0);
            mapCanvas.localPosition=new Vector3(-0.08f,1.742f,-0.78f);
            mapCanvas.localRotation=Quaternion.Euler(-62.5f,-180,0);
            headerObject.SetActive(false);
        }
        else if(targetAngle>-10 && isMapUp)
        {
            isMapUp=false;
            emojiTrans.localRotation=Quaternion.Euler(6,0,0);
            mapCanvas.localPosition=new Vector3(-0.08f,-1.43f,-1.09f);
            mapCanvas.localRotation=Quaternion.Euler(53.4f,-180,0);
            headerObject.SetActive(true);
        }
        
    }

    /// <summary>
    /// Moves the target directly and clamps it to -90..30, so 25 plus 10 gives 30. It applies the
    /// angle at once without resetting the easing timer.
    /// </summary>
    public void UpdateRotation(Vector2 vec)
    {
        targetAngle+=vec.y;

        if(targetAngle<-90)targetAngle=-90;
        else if(targetAngle>30)targetAngle=30;

        screenTrans.localEulerAngles=new Vector3(targetAngle,0,0);
    }

    void Update()
    {
        if(isLocked) return;
        if(time<1)
        {
            time+=Time.deltaTime;
            // time doubles as the interpolation fraction, so a full ease takes one second, and
            // Lerp clamps the last step to the target.
            currentAngle=Mathf.Lerp(startAngle,targetAngle,time);
            screenTrans.localEulerAngles=new Vector3(currentAngle,0,0);
        }
    }
}
