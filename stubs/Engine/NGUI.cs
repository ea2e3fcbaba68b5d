// Stands in for the NGUI pieces the game uses: UIEventListener, UITweener/TweenScale/TweenPosition, EventDelegate,
// UIDragCamera, UICamera, UIPlaySound, UITexture.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        var l = go.GetComponent<UIEventListener>();
        return l != null ? l : go.AddComponent<UIEventListener>();
    }
}

public class EventDelegate
{
    public delegate void Callback();
    readonly Callback callback;

    EventDelegate(Callback callback) { this.callback = callback; }

    // Add appends (the same callback may be added twice); Remove takes out every entry of the callback.
    public static void Add(List<EventDelegate> list, Callback callback) { list.Add(new EventDelegate(callback)); }
    public static void Remove(List<EventDelegate> list, Callback callback) { list.RemoveAll(d => d.callback == callback); }

    internal static void Run(List<EventDelegate> list) { foreach (var d in list.ToArray()) d.callback(); }
}

// Plays from `from` to `to` over `duration` seconds of Time.deltaTime while enabled. Once: at the end it
// disables itself, then runs onFinished. PingPong: back and forth for ever.
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, PingPong }
    public Style style = Style.Once;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    [NonSerialized] float time;

    public void ResetToBeginning() { time = 0; Sample(0); }

    protected abstract void Sample(float factor);

    void Update()
    {
        time += Time.deltaTime;
        float f = duration > 0 ? time / duration : 1;
        if (style == Style.PingPong) { f %= 2; Sample(f <= 1 ? f : 2 - f); return; }
        if (f < 1 - 1e-4f) { Sample(f); return; }
        Sample(1);
        enabled = false;
        EventDelegate.Run(onFinished);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void Sample(float f) { transform.localScale = from + (to - from) * f; }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Sample(float f) { transform.localPosition = from + (to - from) * f; }
}

// Drags the map camera in NGUI; here the map's dragging is driven by the game's own touch code, so it only
// carries `enabled`.
public class UIDragCamera : MonoBehaviour { }

// Marks the camera that NGUI's input goes through. currentCamera is the Camera on the object of the first
// active UICamera, or Camera.main when no UICamera is in the scene.
public class UICamera : MonoBehaviour
{
    public static Camera currentCamera
    {
        get
        {
            var ui = FindObjectOfType<UICamera>();
            return ui != null ? ui.GetComponent<Camera>() : Camera.main;
        }
    }
}

// Sound is a device here: playing writes "sound: <clip name>" to the device log.
public class UIPlaySound : MonoBehaviour
{
    public AudioClip audioClip;

    public void Play() { if (audioClip != null) EngineHost.DeviceLog("sound: " + audioClip.name); }
}

public class UITexture : MonoBehaviour
{
    public Texture mainTexture;
}
