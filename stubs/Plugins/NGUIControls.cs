// Stand-in for NGUI's controls (buttons, toggles, inputs, bars, event triggers, scroll views, drag items, UICamera): their event lists and plain state.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }

    [SerializeField] Color mDefaultColor = Color.white;

    public Color defaultColor { get { return mDefaultColor; } set { mDefaultColor = value; } }
}

// Tappable widgets carry a collider in the prefabs (scripts switch it with GetComponent<BoxCollider2D>()).
[RequireComponent(typeof(BoxCollider2D))]
public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    // Modified NGUI: whether a tap plays the click sound (no sound here).
    public bool playSndOnClick = true;

    [SerializeField] string mNormalSprite;
    [SerializeField] State mState = State.Normal;

    // Also shows the sprite on the button's own UISprite, as the normal state does.
    public string normalSprite
    {
        get { return mNormalSprite; }
        set
        {
            mNormalSprite = value;
            UISprite sp = GetComponent<UISprite>();
            if (sp != null) sp.spriteName = value;
        }
    }

    // Looks only: taps follow enabled and the collider.
    public void SetState(State state, bool immediate) { mState = state; }

    internal void Click()
    {
        UIButton prev = current;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = prev; }
    }
}

[RequireComponent(typeof(BoxCollider2D))]
public class UIToggle : UIWidgetContainer
{
    static readonly List<UIToggle> all = new List<UIToggle>();

    public static UIToggle current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    // Toggles with the same nonzero group are exclusive (the prefab filler numbers an array's toggles).
    public int group;

    [SerializeField] bool mValue;

    public bool value { get { return mValue; } set { Set(value, true); } }

    bool startsOn;

    void Awake() { all.Add(this); startsOn = mValue; }
    void OnDestroy() { all.Remove(this); }
    // A toggle saved on tells its listeners at its start, as NGUI's does.
    void Start() { if (startsOn && mValue) { mValue = false; Set(true, true); } }

    // Turning one on turns the others of its group off first; each one that changes fires its
    // onChange when notify is set.
    public void Set(bool state, bool notify)
    {
        if (mValue == state) return;
        if (state && group != 0)
        {
            foreach (UIToggle t in all.ToArray())
                if (t != this && t != null && t.group == group && t.mValue) t.Set(false, notify);
        }
        mValue = state;
        if (!notify) return;
        UIToggle prev = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = prev; }
    }
}

[RequireComponent(typeof(BoxCollider2D))]
public class UIInput : MonoBehaviour
{
    public static UIInput current;

    public UILabel label;
    public int characterLimit;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mValue = "";
    [SerializeField] string mDefaultText = "";
    bool mSelected;

    public string defaultText { get { return mDefaultText; } set { mDefaultText = value; } }
    public bool isSelected { get { return mSelected; } set { mSelected = value; } }

    // Setting a different value fires onChange.
    public string value
    {
        get { return mValue; }
        set
        {
            if (value == null) value = "";
            if (mValue == value) return;
            mValue = value;
            Fire(onChange);
        }
    }

    internal void Submit() { Fire(onSubmit); }

    void Fire(List<EventDelegate> list)
    {
        UIInput prev = current;
        current = this;
        try { EventDelegate.Execute(list); }
        finally { current = prev; }
    }
}

public class UIProgressBar : UIWidgetContainer
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    // The bars' foreground is a sprite (scripts read its UISprite).
    [SerializeField] UISprite mFG;
    [SerializeField] float mValue = 1f;

    public UIWidget foregroundWidget { get { return mFG; } }

    // Kept between 0 and 1; a change fires onChange.
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Min(1f, Mathf.Max(0f, value));
            if (mValue == v) return;
            mValue = v;
            UIProgressBar prev = current;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = prev; }
        }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onDrag = new List<EventDelegate>();

    internal void Fire(List<EventDelegate> list)
    {
        UIEventTrigger prev = current;
        current = this;
        try { EventDelegate.Execute(list); }
        finally { current = prev; }
    }
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public OnDragNotification onDragFinished;
    public OnDragNotification onStoppedMoving;
    public float scrollWheelFactor = 0.25f;
    public UIProgressBar verticalScrollBar;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    // Contents are not measured, so nothing overflows.
    public bool shouldMoveVertically { get { return false; } }

    // Moves the contents and their clip window together.
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition = transform.localPosition + relative;
        UIPanel p = panel;
        p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
    }

    // Position is kept as it is: no scrolling without drawn contents.
    public void ResetPosition() { }
    public void UpdatePosition() { }
    public void Scroll(float delta) { }
}

public class UIGrid : UIWidgetContainer
{
}

public class UIDragObject : MonoBehaviour
{
}

// Drags are not played here; these are the hooks subclasses override.
public class UIDragDropItem : MonoBehaviour
{
    protected virtual void Start() { }
    protected virtual void OnDragStart() { }
    protected virtual void OnDragDropStart() { }
    protected virtual void OnDragDropMove(Vector2 delta) { }
    protected virtual void OnDragDropRelease(GameObject surface) { }
}

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
    }

    // Set by NGUIStandIn.Tap.
    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static Vector2 lastEventPosition;
    public static Vector3 lastWorldPosition;
}
