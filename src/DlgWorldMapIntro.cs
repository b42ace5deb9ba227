/*
 * Lists the map rectangles found by a world-map tap as toggles and shows the intro text of the
 * selected one from MapInfo.dictWorldMapIntro. Selecting a town sets flyTargetMapId, which a fly
 * request sends to the server. Update re-syncs the fly button's visibility with that id every
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;
using DaldeDor;

public class DlgWorldMapIntro : MonoBehaviour {
    public UIButton btnBack;
    public UIToggle[] btns;
    public UILabel labIntro;

    public UIButton btnFly;
    
    int flyTargetMapId;

    void Start() {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        foreach (UIToggle btn in btns) {
            btn.onChange.Add(new EventDelegate(OnBtn));
        }
        btnFly.onClick.Add(new EventDelegate(OnBtnFly));
    }

    void OnBtnFly() {
        WorldProxy.instance.SendDataToServer("WorldMapFly", "map", flyTargetMapId);
    }

    void RefreshBtnState() {
        // An id of 0 means no target and hides the button.
        btnFly.gameObject.SetActive(flyTargetMapId > 0);
    }

    void OnBtnBack() {
        Destroy(this.gameObject);
    }

    void OnBtn() {
        // onChange fires when a toggle turns on and when it turns off; only turning on acts.
        if (UIToggle.current.value) {
            string mapName = UIToggle.current.name;
            if(MapInfo.dictWorldMapIntro.ContainsKey(mapName)) {
                labIntro.text = MapInfo.dictWorldMapIntro[mapName];
            } else {
                labIntro.text = string.Empty;
            }

            // Cleared first, so an unknown name or a non-town leaves no fly target.
            flyTargetMapId = 0;
            int mapId = InfoMgr<MapInfo>.Name2Id(mapName);
            if (mapId >= 0) {
                MapInfo mi = MapInfo.GetInfo(mapId);
                if (mi != null && mi.IsTown()) {
                    flyTargetMapId = mapId;
                }
            }
        }
    }

    /// <summary>
    /// Rectangles beyond btns.Length are dropped. Each toggle is renamed after its rectangle so
    /// that OnBtn can look it up. The first rectangle with intro text gets selected.
    /// </summary>
    void SetTapList(List<Tiled2Unity.RectangleObject> tapList) {
        labIntro.text = string.Empty;
        for (int i = 0; i < btns.Length; i++ ) {
            if (i < tapList.Count) {
                btns[i].gameObject.SetActive(true);
                btns[i].name = tapList[i].name;
                btns[i].GetComponentInChildren<UILabel>().text = tapList[i].name;
                if (string.IsNullOrEmpty(labIntro.text)) { //如果说明还未赋值
                    if (MapInfo.dictWorldMapIntro.ContainsKey(tapList[i].name)) {
                        btns[i].value = true;
                        labIntro.text = MapInfo.dictWorldMapIntro[tapList[i].name];
                    }
                }
            } else {
                btns[i].gameObject.SetActive(false);
            }
        }
    }

    void Update() {
        RefreshBtnState();
    }

    public static void Show(List<Tiled2Unity.RectangleObject> tapList) {
        // An empty tap list opens no dialog.
        if (tapList.Count == 0) {
            return;
        }
        
        GameObject ret = DlgUtil.ShowDlg("Dlg/DlgWorldMapIntro", false);
        DlgWorldMapIntro cs = ret.GetComponent<DlgWorldMapIntro>();
        cs.SetTapList(tapList);
    }
}
