// Stand-in for the LeanTween tweening library (global namespace): tweens colours, alpha and position over game time, run by a hidden MonoBehaviour.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public static class LeanTween
{
    static LeanTweenRunner runner;

    /// <summary>Tweens the colour of the object's renderer to `to` over `time` seconds.</summary>
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        Color from = GetColor(gameObject);
        var d = new LTDescr(gameObject, time);
        d.update = t =>
        {
            Color c = Color.Lerp(from, to, t);
            SetColor(gameObject, c);
            d.RaiseColor(c);
        };
        return Start(d);
    }

    /// <summary>Tweens a colour value from `from` to `to` over `time` seconds; the value reaches the caller through setOnUpdateColor.</summary>
    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        var d = new LTDescr(gameObject, time);
        d.update = t => d.RaiseColor(Color.Lerp(from, to, t));
        return Start(d);
    }

    /// <summary>Tweens the alpha of the object's renderer colour to `to` over `time` seconds.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        float from = GetColor(gameObject).a;
        var d = new LTDescr(gameObject, time);
        d.update = t =>
        {
            Color c = GetColor(gameObject);
            c.a = Mathf.Lerp(from, to, t);
            SetColor(gameObject, c);
        };
        return Start(d);
    }

    /// <summary>Moves the object's world position to `to` over `time` seconds.</summary>
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = gameObject.transform.position;
        var d = new LTDescr(gameObject, time);
        d.update = t => gameObject.transform.position = Vector3.Lerp(from, to, t);
        return Start(d);
    }

    /// <summary>True while a tween on the object is running.</summary>
    public static bool isTweening(GameObject gameObject)
    {
        if (runner == null)
        {
            return false;
        }
        foreach (LTDescr d in runner.tweens)
        {
            if (!d.finished && ReferenceEquals(d.target, gameObject))
            {
                return true;
            }
        }
        return false;
    }

    static LTDescr Start(LTDescr d)
    {
        if (runner == null)
        {
            var go = new GameObject("~LeanTween");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTweenRunner>();
        }
        runner.tweens.Add(d);
        return d;
    }

    static Color GetColor(GameObject gameObject)
    {
        var sprite = gameObject.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            return sprite.color;
        }
        var renderer = gameObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            return renderer.material.color;
        }
        return Color.white;
    }

    static void SetColor(GameObject gameObject, Color c)
    {
        var sprite = gameObject.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            sprite.color = c;
            return;
        }
        var renderer = gameObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.material.color = c;
        }
    }
}

/// <summary>One running tween, returned so the caller can set its options.</summary>
public class LTDescr
{
    internal readonly GameObject target;
    internal readonly float duration;
    internal Action<float> update;
    internal bool finished;

    Action<Color> onUpdateColor;
    int pingPongLoops;
    float elapsed;

    internal LTDescr(GameObject target, float duration)
    {
        this.target = target;
        this.duration = Mathf.Max(0f, duration);
    }

    /// <summary>Calls back with the tweened colour every frame of the tween.</summary>
    public LTDescr setOnUpdateColor(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
        return this;
    }

    /// <summary>
    /// Goes to the end value and back `loops` times (each there-and-back takes twice the time);
    /// 0 or less repeats until the object is destroyed.
    /// </summary>
    public LTDescr setLoopPingPong(int loops)
    {
        pingPongLoops = loops <= 0 ? -1 : loops;
        return this;
    }

    internal void RaiseColor(Color c)
    {
        if (onUpdateColor != null)
        {
            onUpdateColor(c);
        }
    }

    /// <summary>Advances by dt seconds and applies the value; false once the tween is over.</summary>
    internal bool Step(float dt)
    {
        if (finished)
        {
            return false;
        }
        if (target == null)
        {
            finished = true;
            return false;
        }

        elapsed += dt;
        float progress;
        if (pingPongLoops != 0)
        {
            float cycle = duration * 2f;
            if (pingPongLoops > 0 && elapsed >= cycle * pingPongLoops)
            {
                finished = true;
                progress = 0f;
            }
            else
            {
                progress = duration > 0f ? Mathf.PingPong(elapsed, duration) / duration : 0f;
            }
        }
        else if (elapsed >= duration)
        {
            finished = true;
            progress = 1f;
        }
        else
        {
            progress = elapsed / duration;
        }

        update(progress);
        return !finished;
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>Runs LeanTween's tweens each frame (lives on a hidden object kept across scenes).</summary>
    public class LeanTweenRunner : MonoBehaviour
    {
        internal readonly List<LTDescr> tweens = new List<LTDescr>();

        void Update()
        {
            float dt = Time.deltaTime;
            // Steps a copy, so a callback that starts a tween does not change the list being walked.
            var running = tweens.ToArray();
            foreach (LTDescr d in running)
            {
                try
                {
                    d.Step(dt);
                }
                catch (Exception e)
                {
                    d.finished = true;
                    Debug.LogException(e);
                }
            }
            tweens.RemoveAll(d => d.finished);
        }
    }
}
