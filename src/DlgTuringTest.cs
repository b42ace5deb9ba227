/*
 * Runs a timed slider check: the player must drag the slider into a percentage range given by
 * InitDlg before the countdown ends. Update counts real seconds and tests the slider once per
 * second. Success sets res to 1 and closes the dialog; on timeout it closes with res still at -1.
 * OnDestroy reports the result, the seconds used and the seconds left as TuringTest whenever the
 * dialog is destroyed.
 */
using UnityEngine;
using System;
using LitJson;
using DaldeDor;

public class DlgTuringTest : MonoBehaviour {
    public UISlider slider;
    public UILabel labTitle;
    public UILabel labProg;
    public UILabel labTime;
    private int minProg;
    private int maxProg;
    private float ftime = 0;
    private int res = -1;
    private int secondsRemain = 60;
    private int totalSeconds = 60;

    // Use this for initialization
    void Start()
    {
        slider.onChange.Add(new EventDelegate(OnSliderChange));
    }

    void OnSliderChange()
    {
        // slider.value runs from 0 to 1, so 0.456 rounds to 46%.
        int pct = Convert.ToInt32(slider.value * 100);
        labProg.text = string.Format("{0}%", pct);
    }

    void OnDestroy()
    {
        JsonData json = new JsonData();
        json["res"] = res;
        json["sec"] = this.totalSeconds - this.secondsRemain;
        json["remain"] = this.secondsRemain;
        WorldProxy.instance.SendDataToServer("TuringTest", json);
    }

    // Update is called once per frame
    void Update()
    {
        // Unscaled time keeps the countdown running even when the game's timeScale is changed.
        ftime += Time.unscaledDeltaTime;

        if (ftime >= 1)
        {
            labTime.text = secondsRemain.ToString();
            // Subtracting 1 instead of resetting to 0 keeps the leftover fraction, so the ticks do
            // not drift.
            ftime -= 1;
            secondsRemain--;
            if (secondsRemain <= 0)
            {
                Destroy(gameObject);
            }
            else
            {
                int pct = Convert.ToInt32(slider.value * 100);
                // The range is inclusive: with min 40 and max 60, any value from 40 through 60
                // passes.
                if (pct >= minProg && pct <= maxProg)
                {
                    res = 1;
                    Destroy(gameObject);
                }
            }
        }
    }

    void InitDlg(JsonData json)
    {
        slider.value = 0;
        if (json.Keys.Contains("seconds"))
        {
            this.secondsRemain = (int)json["seconds"];
            this.totalSeconds = this.secondsRemain;
        }
        // min and max are required keys, while seconds, x/y and scale are optional. scale is an
        // integer percent, so 150 gives a scale of 1.5.
        minProg = (int)json["min"];
        maxProg = (int)json["max"];
        if (json.Keys.Contains("x"))
        {
            slider.transform.parent.localPosition = new Vector3((int)json["x"], (int)json["y"]);
        }
        if (json.Keys.Contains("scale"))
        {
            float sc = (int)json["scale"] / 100f;
            slider.transform.parent.localScale = new Vector3(sc, sc, sc);
        }
        labTitle.text = StrInfo.Format("请拖动箭头将进度调整到{0}到{1}的中间", minProg, maxProg);
        labTime.text = secondsRemain.ToString();
    }
}
