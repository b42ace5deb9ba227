// Not an NGUI API: the NGUI stand-in's own entry points for the host and the tests (taps and typing).
using UnityEngine;

public static class NGUIStandIn
{
    // A tap on go: nothing happens (false) when go is inactive in the hierarchy, a UIButton on it
    // is disabled or its collider is disabled. Else the touch is placed at screenPos (default: the
    // screen's centre) and the object's UIEventTrigger onPress, UIButton onClick, UIToggle,
    // UIEventTrigger onClick and onRelease fire in the order of a press and release, with
    // "OnPress"(true), "OnClick" and "OnPress"(false) sent to every component of the object.
    public static bool Tap(GameObject go, Vector2? screenPos = null)
    {
        if (go == null || !go.activeInHierarchy) return false;
        UIButton button = go.GetComponent<UIButton>();
        if (button != null && !button.enabled) return false;
        Collider2D col = go.GetComponent<Collider2D>();
        if (col != null && !col.enabled) return false;

        Vector2 pos = screenPos ?? new Vector2(Screen.width / 2f, Screen.height / 2f);
        UICamera.currentTouch.pos = pos;
        UICamera.currentTouch.delta = Vector2.zero;
        UICamera.lastEventPosition = pos;
        UICamera.lastWorldPosition = go.transform.position;

        UIEventTrigger trigger = go.GetComponent<UIEventTrigger>();
        if (trigger != null) trigger.Fire(trigger.onPress);
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        if (button != null) button.Click();
        UIToggle toggle = go.GetComponent<UIToggle>();
        if (toggle != null) toggle.value = toggle.group != 0 || !toggle.value;
        if (trigger != null) trigger.Fire(trigger.onClick);
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        if (trigger != null) trigger.Fire(trigger.onRelease);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    // A press (pressed true) or release on go, held between the two: the UIEventTrigger's onPress
    // or onRelease fires and "OnPress"(pressed) is sent. False when go is inactive.
    public static bool Press(GameObject go, bool pressed)
    {
        if (go == null || !go.activeInHierarchy) return false;
        UIEventTrigger trigger = go.GetComponent<UIEventTrigger>();
        if (trigger != null) trigger.Fire(pressed ? trigger.onPress : trigger.onRelease);
        go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    // Typing into the UIInput on go: the text (cut to characterLimit when set) becomes its value,
    // which fires onChange, then onSubmit fires. False when go is inactive or has no UIInput.
    public static bool Type(GameObject go, string text)
    {
        if (go == null || !go.activeInHierarchy) return false;
        UIInput input = go.GetComponent<UIInput>();
        if (input == null) return false;
        if (input.characterLimit > 0 && text.Length > input.characterLimit) text = text.Substring(0, input.characterLimit);
        input.value = text;
        input.Submit();
        return true;
    }
}
