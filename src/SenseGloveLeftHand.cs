/*
 * Left-hand variant: Awake publishes itself as the static Instance, sets up the left glove, and
 * subscribes its haptic handlers to SmartfoxManager's left-hand events, which OnDestroy removes;
 * Update calls UpdateHand every frame.
 */
using UnityEngine;

public class SenseGloveLeftHand : SenseGloveHandLink
{
    public static bool isLoaded = false;
    public static SenseGloveLeftHand Instance;
    void Awake()
    {
        Instance = this;
        isLoaded = true;

        Init(false);
        SmartfoxManager.leftHandHaptics += HandHapticsUpdate;
        SmartfoxManager.leftHandHapticsBuzz += HandHapticsUpdateBuzz;
    }

    private void OnDestroy()
    {
        SmartfoxManager.leftHandHaptics -= HandHapticsUpdate;
        SmartfoxManager.leftHandHapticsBuzz -= HandHapticsUpdateBuzz;
    }

    void Update()
    {
        UpdateHand();
    }
}
