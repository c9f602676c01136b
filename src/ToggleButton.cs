using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

/// <summary>
/// Two-state button that swaps the sprite of its Image. Sprites are loaded through Addressables:
/// an off and an on sprite, a gamepad version of each shown while a gamepad is connected, and an
/// optional disabled sprite.
/// </summary>
public class ToggleButton : MonoBehaviour
{
    /// <summary>
    /// How long AnimateBlink shows the on sprite, in seconds.
    /// </summary>
    private const float blinkTime = 0.3f;

    private Sprite offSprite;
    private Sprite onSprite;
    private Sprite offSpriteGamepad;
    private Sprite onSpriteGamepad;
    private Sprite disableSprite;

    private bool _isOn;
    private bool isEnabled = true;
    private bool isBlinking;

    public bool isOn
    {
        get { return _isOn; }
        set
        {
            _isOn = value;
            UpdateSprite();
        }
    }

    /// <summary>
    /// Starts loading the four state sprites; the image changes as each one arrives.
    /// </summary>
    public void LoadFromAddresables(string offKey, string onKey, string offGamepadKey, string onGamepadKey)
    {
        LoadSprite(offKey, sprite => offSprite = sprite);
        LoadSprite(onKey, sprite => onSprite = sprite);
        LoadSprite(offGamepadKey, sprite => offSpriteGamepad = sprite);
        LoadSprite(onGamepadKey, sprite => onSpriteGamepad = sprite);
    }

    /// <summary>
    /// Loads the sprite shown while the button is disabled and sets whether it starts enabled.
    /// </summary>
    public void LoadDisableSprite(string disableKey, bool enable)
    {
        LoadSprite(disableKey, sprite => disableSprite = sprite);
        SetEnable(enable);
    }

    /// <summary>
    /// A disabled button cannot be clicked and shows the disabled sprite whatever its state.
    /// </summary>
    public void SetEnable(bool enable)
    {
        isEnabled = enable;
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.interactable = enable;
        }
        UpdateSprite();
    }

    /// <summary>
    /// Shows the on sprite for a moment and then the current state again, for one-shot actions.
    /// </summary>
    public void AnimateBlink()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        StartCoroutine(Blink());
    }

    IEnumerator Blink()
    {
        isBlinking = true;
        UpdateSprite();
        yield return new WaitForSeconds(blinkTime);
        isBlinking = false;
        UpdateSprite();
    }

    void LoadSprite(string key, Action<Sprite> onLoaded)
    {
        Addressables.LoadAssetAsync<Sprite>(key).Completed += handle =>
        {
            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                onLoaded(handle.Result);
                UpdateSprite();
            }
            else
            {
                Debug.Log("sprite not loaded " + key);
            }
        };
    }

    void UpdateSprite()
    {
        // The button may be gone by the time a load finishes.
        if (this == null)
        {
            return;
        }
        Image image = GetComponent<Image>();
        if (image == null)
        {
            return;
        }

        Sprite sprite;
        if (!isEnabled && disableSprite != null)
        {
            sprite = disableSprite;
        }
        else if (_isOn || isBlinking)
        {
            sprite = GameStateManager.IsGamePadActive && onSpriteGamepad != null ? onSpriteGamepad : onSprite;
        }
        else
        {
            sprite = GameStateManager.IsGamePadActive && offSpriteGamepad != null ? offSpriteGamepad : offSprite;
        }

        // A sprite that has not loaded yet leaves the current one in place.
        if (sprite != null)
        {
            image.sprite = sprite;
        }
    }
}
