/*
 * Right-hand variant: Awake publishes itself as the static Instance, sets up the right glove, and
 * subscribes its haptic handlers to SmartfoxManager's right-hand events, which OnDestroy removes;
 * Update calls UpdateHand every frame.
 */
using UnityEngine;

public class SenseGloveRightHand : SenseGloveHandLink
{
    public static bool isLoaded = false;
    public static SenseGloveRightHand Instance;
    void Awake()
    {
        Instance = this;

        Init(true);
        isLoaded = true;

        SmartfoxManager.rightHandHaptics += HandHapticsUpdate;
        SmartfoxManager.rightHandHapticsBuzz += HandHapticsUpdateBuzz;
    }

    private void OnDestroy()
    {
        SmartfoxManager.rightHandHaptics -= HandHapticsUpdate;
        SmartfoxManager.rightHandHapticsBuzz -= HandHapticsUpdateBuzz;
    }

    void Update()
    {
        UpdateHand();
    }

}
