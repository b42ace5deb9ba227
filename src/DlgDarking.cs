/*
 * Shows a fading dark overlay, with at most one live instance. BeginDark creates it and can ask it
 * to lighten by itself after some seconds; BeginLight lightens the current one on demand. A newer
 * overlay destroys the older one in Start. DoLight plays the alpha tween in reverse over one
 * second and destroys the object when the fade ends.
 */
using UnityEngine;

public class DlgDarking : MonoBehaviour
{
    /// <summary>
    /// 999 means "don't lighten automatically": Start only schedules DoLight when the delay is
    /// below it.
    /// </summary>
    float lightDelay = 999;
    static DlgDarking cs = null;
	void Start () {
        if(cs!=null)
        {
            Destroy(cs.gameObject);
            
        }
        cs = this;
        if(lightDelay<999){
            Invoke("DoLight", lightDelay);
        }
	}
    void OnDestroy()
    {
        // This check stops a replaced instance from clearing the reference to its successor.
        if (cs == this)
            cs = null;
    }
	void Update () {
	
	}

    public static void BeginLight(){
        if(cs!=null){
            cs.DoLight();
        }
    }

    void DoLight()
    {
        TweenAlpha ta = GetComponentInChildren<TweenAlpha>();
        ta.duration = 1.0f;
        ta.enabled = true;
        ta.PlayReverse();
        Destroy(gameObject, 1.0f);
    }

    public static DlgDarking BeginDark(float lightAfterSeconds = 999)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgDarking", false);
        DlgDarking dd = go.GetComponent<DlgDarking>();
        dd.lightDelay = lightAfterSeconds;
        // The realtime stamp in the name keeps each overlay's object name distinct.
        go.gameObject.name = "Darking_" + Time.realtimeSinceStartup.ToString();
        return dd;
    }

}
