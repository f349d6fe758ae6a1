// Stand-in for the InputTouches library (Gesture events, Tap, DragInfo): each frame it reads the
// stand-in engine's touches and raises touch down/up, a tap once the screen is free after a short
// touch that did not move, and dragging start/end (a flick when the drag was quick).
using System.Collections.Generic;
using UnityEngine;

public class Tap
{
    public Vector2 pos;
    public int count;
    public int fingerCount;

    public Tap(Vector2 pos, int count) { this.pos = pos; this.count = count; fingerCount = 1; }
}

public class DragInfo
{
    public Vector2 pos;
    public Vector2 delta;
    public bool isFlick;

    public DragInfo(Vector2 pos, Vector2 delta, bool isFlick) { this.pos = pos; this.delta = delta; this.isFlick = isFlick; }
}

public static class Gesture
{
    public delegate void MultiTapHandler(Tap tap);
    public delegate void TouchDownHandler(Touch touch, bool bSkill);
    public delegate void TouchHandler(Touch touch);
    public delegate void DraggingHandler(DragInfo dragInfo);

    public static event MultiTapHandler onMultiTapE;
    public static event TouchDownHandler onTouchDownE;
    public static event TouchHandler onTouchUpE;
    public static event DraggingHandler onDraggingStartE;
    public static event DraggingHandler onDraggingEndE;

    public const float tapTime = 0.5f;      // longest touch that is a tap
    public const float flickTime = 0.5f;    // longest drag that is a flick
    public const float dragDistance = 0.05f;   // share of the screen width a drag must move

    class Press
    {
        public Vector2 start;
        public float time;
        public bool dragging;
    }

    static readonly Dictionary<int, Press> presses = new Dictionary<int, Press>();
    static readonly List<Vector2> taps = new List<Vector2>();

    static Gesture() { Engine.Tick += Detect; }

    static void Detect()
    {
        foreach (Touch t in Input.touches)
        {
            Press p;
            presses.TryGetValue(t.fingerId, out p);
            if (t.phase == TouchPhase.Began || p == null)
            {
                presses[t.fingerId] = p = new Press { start = t.position, time = Time.time };
                if (onTouchDownE != null) onTouchDownE(t, false);
            }
            if (!p.dragging && Vector2.Distance(t.position, p.start) > Screen.width * dragDistance)
            {
                p.dragging = true;
                if (onDraggingStartE != null) onDraggingStartE(new DragInfo(p.start, t.position - p.start, false));
            }
            if (t.phase != TouchPhase.Ended) continue;
            presses.Remove(t.fingerId);
            if (onTouchUpE != null) onTouchUpE(t);
            if (p.dragging && onDraggingEndE != null) onDraggingEndE(new DragInfo(t.position, t.position - p.start, Time.time - p.time <= flickTime));
            else if (!p.dragging && Time.time - p.time <= tapTime) taps.Add(t.position);
        }
        if (Input.touchCount > 0) return;
        foreach (Vector2 pos in taps)
            if (onMultiTapE != null) onMultiTapE(new Tap(pos, 1));
        taps.Clear();
    }
}
