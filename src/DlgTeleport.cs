/*
 * Shows the current map and the map stored in a role position property whose name arrives through
 * InitDlg's "param". It lets the player fly to that saved point, or, after a confirmation dialog,
 * overwrite it with the current position. propName must be set before Start reads it.
 */
using UnityEngine;
using DaldeDor;

public class DlgTeleport : MonoBehaviour {
    public UILabel labPosFly;
    public UILabel labPosCur;
    public UIButton btnFly;
    public UIButton btnSet;
	public UIButton btnClose;

    string propName = string.Empty;

	// Use this for initialization
	void Start () {
        labPosCur.text = WorldProxy.instance.mainRole.curMap.info.GetName();
        EntityPosData ep = WorldProxy.instance.mainRole.propMgr.GetPropMapPos(propName);
        labPosFly.text = MapInfo.GetInfo(ep.mapId).GetName();
        btnClose.onClick.Add(new EventDelegate(delegate {
            Destroy(this.gameObject);
        }));
        btnFly.onClick.Add(new EventDelegate(OnBtnFly));
        btnSet.onClick.Add(new EventDelegate(OnBtnSet));
	}

    void OnBtnFly() {
        // The server performs the move by property name; the dialog closes without waiting for a
        // reply.
        WorldProxy.instance.SendDataToServer("FlyTo", "prop", propName);
        Destroy(gameObject);
    }

    void OnBtnSet() {
        DlgConfirm.Show(StrInfo.Format("将飞行点从【{0}】修改为当前位置【{1}】？",
            WorldProxy.instance.mainRole.propMgr.GetPropMapPos(propName).GetMapName(),
            WorldProxy.instance.mainRole.pos.GetMapName()), OnConfirmSet, null);
    }

    /// <summary>
    /// Only response 0 sends SetFlyPos and closes the dialog. Any other response leaves the dialog
    /// open.
    /// </summary>
    void OnConfirmSet(object p, int resp) {
        if (resp == 0) {
            WorldProxy.instance.SendDataToServer("SetFlyPos", "prop", propName);
            Destroy(gameObject);
        }
    }

	// Update is called once per frame
	void Update () {
	}

    void InitDlg(LitJson.JsonData json) {
        propName = (string)json["param"];
    }
}
