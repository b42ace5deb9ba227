/*
 * Marks one win count on a PvP activity's progress strip with that win's reward icons, and passes
 * the win count to callback when tapped. Create places the marker along a 600-unit strip and calls
 * SetAwardIdx. SetAwardIdx hides the reward icon when the win has no reward; otherwise it fills
 * the sprites and shows a claimed icon once the role's awardGet reaches that win.
 */
using UnityEngine;
using DaldeDor;

public class PrefabPvpActivityAwardLine : MonoBehaviour
{
    public UISprite sprTiezhi;
    public UISprite sprCurrency;
    public UISprite sprItem;

    public GameObject goArrow;

    public UISprite sprLine;
    public UIButton btn;

    public DelegateIntParam callback;
    int myWin;
	void Start ()
	{
        btn.onClick.Add(new EventDelegate(OnTap));
	}

    void OnTap()
    {
        if (callback != null)
        {
            callback(myWin);
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// 设置胜利场次标志，在进度位置上
    /// </summary>
    /// <param name="activity"></param>
    /// <param name="win"></param>
    public void SetAwardIdx(PvpActivityInfo activity, int win, bool bInProg)
    {
        // Kept for OnTap, which passes it to callback; when callback is null, taps do nothing.
        myWin = win;
        // Both branches fill the same sprites. In progress mode the arrow is hidden only when the
        // win has no reward; otherwise the arrow is always hidden and the currency icon moves to x
        // -24.
        if (bInProg)
        {
            if (string.IsNullOrEmpty(activity.GetWinAwardString(win)))
            {
                sprCurrency.gameObject.SetActive(false);
                goArrow.SetActive(false);
            } else
            {
                
                DlgPvp_ActivityInfo.SetAwardSprites(sprTiezhi, activity, win, null, sprCurrency, sprItem, 50);
                RoleActivityData ac = WorldProxy.instance.mainRole.GetActivityData(activity.id);
                // A claimed win shows one claimed icon and clears the other two sprites.
                if (ac.awardGet >= win)
                {
                    sprCurrency.spriteName = "battle_activity_progress_rwin";
                    sprTiezhi.spriteName = string.Empty;
                    sprItem.spriteName = string.Empty;
                }
            }
        }
        else
        {
            goArrow.SetActive(false);
            if (string.IsNullOrEmpty(activity.GetWinAwardString(win)))
            {
                sprCurrency.gameObject.SetActive(false);
            }
            else
            {
                sprCurrency.transform.localPosition = new Vector3 (-24, 0);
                DlgPvp_ActivityInfo.SetAwardSprites(sprTiezhi, activity, win, null, sprCurrency, sprItem, 50);
                RoleActivityData ac = WorldProxy.instance.mainRole.GetActivityData(activity.id);
                if (ac.awardGet >= win)
                {
                    sprCurrency.spriteName = "battle_activity_progress_rwin";
                    sprTiezhi.spriteName = string.Empty;
                    sprItem.spriteName = string.Empty;
                }
            }
        }
    }

    public static PrefabPvpActivityAwardLine Create(Transform t, PvpActivityInfo activity, int win, bool bInProg)
    {
        GameObject go = Instantiate(Resources.Load("Dlg/Prefab/prefabpvpactivityawardline")) as GameObject;
        go.transform.parent = t;
        go.transform.localScale = Vector3.one;
        // Spreads markers evenly over 600 units centered on the parent: max_win 12 gives w 50, so
        // win 0 sits at x -300, win 6 at 0 and win 12 at 300.
        int w = 600 / activity.max_win;
        go.transform.localPosition = new Vector3(w * (win - activity.max_win/2) , 0, 0);
        PrefabPvpActivityAwardLine l = go.GetComponent<PrefabPvpActivityAwardLine>();
        l.SetAwardIdx(activity, win, bInProg);
        return l;
    }
}
