/*
 * Shows a modal message box from the Dlg/DlgMsg prefab. Show creates it through DlgUtil and calls
 * Init, which sets the text, grows the background for tall text and starts an auto-close
 * countdown. Update runs that countdown in unscaled time. Reaching zero and pressing OK both go
 * through OnBtnOK, which destroys the box and runs the caller's callback.
 */
using UnityEngine;

public delegate void DlgMsgCallback();

public class DlgMsg : MonoBehaviour {
    public UIButton btnOK;
    public UILabel labelMsg;
    public UILabel labLifeTime;
    public UISprite sprBg;

    DlgMsgCallback callback = null;

    /// <summary>
    /// The default is above 999, so Update does nothing until Init sets a real value. A seconds
    /// argument above 999 likewise keeps the box open until OK is pressed.
    /// </summary>
    float lifeTime = 1000.0f;

    void Start() {
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
    }

    void OnBtnOK() {
        Destroy(gameObject);
        if (callback != null)
            callback();
    }

	// Update is called once per frame
	void Update () {
        if (lifeTime <= 999.0f) {
            lifeTime -= Time.unscaledDeltaTime;
            if (lifeTime < 0.0f) {
                OnBtnOK();
            } else {
                // Convert.ToInt32 rounds rather than truncates, so with 2.6 s left the label reads
                // 3.
                labLifeTime.text = System.Convert.ToInt32(lifeTime).ToString();
            }
        }
	}

    void Init(string message, float seconds, DlgMsgCallback func) {
        labelMsg.text = DaldeDor.StrInfo.GetFormatVal(message);
        if (labelMsg.height > 130) {
            int heightMin = 800;
            if (labelMsg.height > heightMin) {
                labelMsg.fontSize = 24;
                sprBg.transform.parent.localPosition = Vector3.zero;
                if (seconds < 20.0f)
                    seconds = 20.0f;
            }
            // For a label 330 high the background grows by 200, and the growth never exceeds 800.
            sprBg.height += System.Math.Min(heightMin, (labelMsg.height - 130));

            if (sprBg.height>600) {
                labelMsg.overflowMethod = UILabel.Overflow.ShrinkContent;
                labelMsg.height = sprBg.height - 140;
                labelMsg.alignment = NGUIText.Alignment.Left;
            }
            
            btnOK.transform.localPosition+=new Vector3(0,(float)(-sprBg.height/2 + 130));
        }
        lifeTime = seconds;
        callback = func;
    }

    static public GameObject Show(string message, float secondsAutoClose = 3.0f, DlgMsgCallback callback=null) {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgMsg", true);
        go.GetComponent<DlgMsg>().Init(message, secondsAutoClose, callback);
        return go;
    }
}
