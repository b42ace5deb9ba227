/*
 * Shows a world map that is expected as the first child of dragCont, and lights parts of it by
 * switching child objects on and off. OnWorldMapLoaded finds three group objects by fragments of
 * their names. The Unlight and Light methods only toggle children inside those groups, so they
 * need that lookup to have run. LoadWorldMap can instead bring the map in from an asset bundle
 * with its dependencies, then runs the same lookup. Opening hides UIMap and turns off MapMonitor's
 * map, and OnDestroy restores both.
 */
using UnityEngine;
using System.Collections;
using DaldeDor;

public class DlgWorldMap : MonoBehaviour {
    GameObject goRoadColor;
    GameObject goSplitLine;
    GameObject goTownColor;

    public UIDragObject dragCont;
    GameObject goWorldMap;
    public UIButton btnBack;


    // Use this for initialization

    void Start() {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        OnWorldMapLoaded();
    }

    void OnWorldMapLoaded() {
        // Takes child 0, so the map must be dragCont's first child.
        goWorldMap = dragCont.transform.GetChild(0).gameObject;
        // 查找道路着色，分割线，地点亮的go
        for (int i = 0; i < goWorldMap.transform.childCount; i++) {
            Transform trans = goWorldMap.transform.GetChild(i);
            if (trans.name.Contains("道路着色")) {
                goRoadColor = trans.gameObject;
            }
            if (trans.name.Contains("分割线着色")) {
                goSplitLine = trans.gameObject;
            }
            if (trans.name.Contains("城镇地点亮")) {
                goTownColor = trans.gameObject;
            }
        }
        // Undone in OnDestroy.
        UIMap.Show(false);
        MapMonitor.EnableMap(false);
    }

    // 世界地图资源读取
    IEnumerator LoadWorldMap() {
        string prefabName = "map/prefabs/worldmap";
        if (ResMgr.cs.AssetBundleNeedPrepare(prefabName)) {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(prefabName));
        }
        AssetBundle ab = ResMgr.cs.LoadAssetBundle(prefabName);
        yield return null;

        if (ab != null) {
            // Dependency bundles are loaded before LoadAsset so the prefab's references resolve.
            // Each one is prepared first if needed.
            string[] deps = ResMgr.cs.GetAllDependencies(prefabName);
            yield return null;

            AssetBundle[] abs = null;
            if (deps != null && deps.Length > 0) {
                abs = new AssetBundle[deps.Length];
                int idx = 0;
                foreach (string depAb in deps) {
                    if (ResMgr.cs.AssetBundleNeedPrepare(depAb)) {
                        yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(depAb));
                    }
                    abs[idx] = ResMgr.cs.LoadAssetBundle(depAb);
                    idx++;
                    yield return null;
                }
            }

            // "map/prefabs/worldmap" yields "worldmap", which is loaded as "worldmap.prefab".
            string prefabAsset = prefabName.Substring(prefabName.LastIndexOf('/') + 1);
            Debug.Log(prefabAsset);
            GameObject prefab = ab.LoadAsset(prefabAsset + ".prefab") as GameObject;
            // The yields spread loading and instantiation across frames.
            yield return null;
            GameObject goRes = GameObject.Instantiate(prefab);
            goWorldMap = goRes;
            goWorldMap.transform.parent = dragCont.transform;
            goWorldMap.transform.localScale = Vector3.one;
            goWorldMap.transform.localPosition = Vector3.zero;
            yield return null;

            // The bundles go only after instantiation, and Unload(false) keeps the assets the map
            // uses.
            ab.Unload(false);
            if (abs != null) {
                foreach (AssetBundle t in abs) {
                    if (t != null) {
                        t.Unload(false);
                    }
                }
            }

            yield return null;

            OnWorldMapLoaded();
        }
    }

    void OnBtnBack() {
        Destroy(this.gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    void OnDestroy() {
        UIMap.Show(true);
        MapMonitor.EnableMap(true);
    }

    /// <summary>
    /// Invoke chains by method name, 2 seconds apart: the road at the call, its split lines at 2 s,
    /// the town at 4 s.
    /// </summary>
    void Light24() {
        //当前路变亮
        LightRoad("24号道路");
        Invoke("LightLine24", 2);
    }

    void LightLine24() {
        //当前分割线变亮
        LightSplitLine("24号道路");
        Invoke("LightTown1", 2);
    }

    void LightTown1() {
        //当前城镇变亮
        LightTown("常磐市");
    }

    void Update() {
    }

    /// <summary>
    /// 所有都变灰
    /// </summary>
    public void UnlightAll() {
        //1、设置所有道路亮的为灰色
        for (int i = 0; i < goRoadColor.transform.childCount; i++) {
            Transform trans = goRoadColor.transform.GetChild(i);
            trans.gameObject.SetActive(false);
        }
        //2、设置所有分割线亮的为灰色
        for (int i = 0; i < goSplitLine.transform.childCount; i++) {
            Transform trans = goSplitLine.transform.GetChild(i);
            trans.gameObject.SetActive(false);
        }
        //3、设置所有城镇亮的为灰色
        for (int i = 0; i < goTownColor.transform.childCount; i++) {
            Transform trans = goTownColor.transform.GetChild(i);
            trans.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Exact name match; every child with that name is activated.
    /// </summary>
    public void LightRoad(string roadName) {
        for (int i = 0; i < goRoadColor.transform.childCount; i++) {
            Transform trans = goRoadColor.transform.GetChild(i);
            if (trans.name == roadName) {
                trans.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Transform.Find searches by name or slash path. The town must exist there, because the result
    /// is used directly.
    /// </summary>
    public void LightTown(string townName) {
        Transform trans = goTownColor.transform.Find(townName);
        trans.gameObject.SetActive(true);
    }

    public void LightSplitLine(string lineName) {
        for (int i = 0; i < goSplitLine.transform.childCount; i++) {
            Transform trans = goSplitLine.transform.GetChild(i);
            // Substring match, so one road name lights every line whose name contains it.
            if (trans.name.Contains(lineName)) {
                trans.gameObject.SetActive(true);
            }
        }
    }

    public static void Show() {
        // The dialog opens only while the main role holds item 231016; otherwise a message is
        // shown instead.
        if (WorldProxy.instance.mainRole.itemMgr.FindItem(231016) != null) {
            DlgUtil.ShowDlg("Dlg/DlgWorldMap");
        } else {
            DlgMsg.Show(StrInfo.GetFormatVal("我还没有获得地图，所以现在还没有办法查看"), 5, null);
        }
    }
}
