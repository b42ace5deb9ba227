/*
 * Shows the world map as a view you can zoom and drag. ShowWorldMap loads the map prefab from an
 * asset bundle or from Resources and parents it under the drag widget, and camMap renders it into
 * a RenderTexture that texMap displays. Zoom, drag and the locate actions all set goWorldMap's
 * localPosition, then clamp it with FixedX/FixedY against bounds that RecalcMaxPos derives from
 * the map size and curScale. Markers sit at the centre of a named Tiled rectangle, with Tmx y
 * negated because it grows downward. A tap is converted back to Tmx coordinates, and the
 * rectangles it hits go to DlgWorldMapIntro.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DaldeDor;
using System;

public class DlgWorld : MonoBehaviour {
    /// <summary>
    /// 返回按钮
    /// </summary>
    public UIButton btnBack;

    /// <summary>
    /// 存放地图的go
    /// </summary>
    GameObject goWorldMap;

    /// <summary>
    /// 显示地图的纹理
    /// </summary>
    public UITexture texMap;

    /// <summary>
    /// 拍摄地图的相机
    /// </summary>
    public Camera camMap;

    /// <summary>
    /// 拖拽地图的对象
    /// </summary>
    public UIEventTrigger dragObj;

    /// <summary>
    /// 地图宽
    /// </summary>
	int mapWidth;
    /// <summary>
    /// 地图高
    /// </summary>
	int mapHeight;
    /// <summary>
    /// x最大值
    /// </summary>
    int maxX;
    /// <summary>
    /// x最小值
    /// </summary>
	int minX;
    /// <summary>
    /// y最大值
    /// </summary>
    int maxY;
    /// <summary>
    /// y最小值
    /// </summary>
	int minY;

    /// <summary>
    /// 回到当前位置按钮
    /// </summary>
    public UIButton btnMyPos;
    /// <summary>
    /// 变大按钮
    /// </summary>
    public UIButton btnBig;
    /// <summary>
    /// 变小按钮
    /// </summary>
    public UIButton btnSmall;
    /// <summary>
    /// 自己的象征
    /// </summary>
    public GameObject objSelf;
    /// <summary>
    /// Marker placed by Locate. Start hides it until a location is actually found.
    /// </summary>
    public GameObject goLocation;

	/// <summary>
	/// The zoom buttons keep this in [0.4, 2] in steps of 0.2. RecalcMaxPos copies it to the map's
	/// localScale.
	/// </summary>
	float curScale = 1f;
    /// <summary>
    /// Read once, after the map has loaded. A null or empty value skips Locate.
    /// </summary>
    string location;
    
    float camRate = 1f;

    /// <summary>
    /// Set through ShowPetLocation. When it is null, ShowWorldMap places no pet markers.
    /// </summary>
    PetInfo myPetInfo;

    /// <summary>
    /// Kept so that OnDestroy can release the texture the camera renders into.
    /// </summary>
    RenderTexture rtMap;

    /// <summary>
    /// Handlers are registered before the map exists. OnBtnBig and OnBtnSmall have no null check,
    /// so they rely on ShowWorldMap hiding their buttons until loading succeeds.
    /// </summary>
    void Start() {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));

        goLocation.SetActive(false);

        StartCoroutine(ShowWorldMap());
        
        // Paired with EnableMap(true) in OnDestroy.
        MapMonitor.EnableMap(false);
        btnMyPos.onClick.Add(new EventDelegate(OnBtnMyPos));
        btnBig.onClick.Add(new EventDelegate(OnBtnBig));
        btnSmall.onClick.Add(new EventDelegate(OnBtnSmall));

        dragObj.onClick.Add(new EventDelegate(OnTap));
        dragObj.onDrag.Add(new EventDelegate(OnMapDrag));
    }

    void OnBtnMyPos() {
        if (goWorldMap == null) {
            return;
        }
        string mapName = DaldeDor.WorldProxy.instance.curMap.info.wname;
        GameObject goMap = GameObject.Find(mapName);
        if (goMap != null) {
            Tiled2Unity.RectangleObject rect = goMap.GetComponent<Tiled2Unity.RectangleObject>();
            // Centre of the rectangle, with y flipped. Example: TmxPosition (100,200) and TmxSize
            // (40,60) give (120,-230).
            objSelf.transform.localPosition = new Vector3(rect.TmxPosition.x + rect.TmxSize.x / 2, -rect.TmxPosition.y - rect.TmxSize.y / 2);
            // Offsetting the map by -marker*scale puts the marker at the parent origin. Example:
            // at scale 1.2, marker (120,-230) gives (-144,276) before clamping.
            goWorldMap.transform.localPosition = new Vector3(FixedX(-objSelf.transform.localPosition.x * curScale), FixedY(-objSelf.transform.localPosition.y * curScale));
        }
    }

    float FixedX(float x) {
        if (x > maxX) {
            return maxX;
        }
        if (x < minX) {
            return minX;
        }
        return x;
    }

    /// <summary>
    /// When the scaled map is under 1280 tall, maxY falls below minY. Values above maxY then return
    /// maxY, and all others return minY.
    /// </summary>
    float FixedY(float y) {
        if (y > maxY) {
            return maxY;
        }
        if (y < minY) {
            return minY;
        }
        return y;
    }

    void OnBtnBig() {
        float oldScale = curScale;
        curScale += 0.2f;
        if (curScale > 2f) {
            curScale = 2f;
        }
        // Scaling the offset by the ratio keeps the same map point at the origin. Example:
        // (-1000,800) at scale 1 becomes (-1200,960) at 1.2, and both give map point (1000,-800).
        this.goWorldMap.transform.localPosition *= curScale / oldScale;
        RecalcMaxPos(Vector2.zero);
    }

    void RecalcMaxPos(Vector2 move) {
        // Example: a 3000x2000 map at scale 1 gives x in [-2640,-360] and y in [640,1360].
        // Convert.ToInt32 rounds to nearest rather than truncating.
        minX = -System.Convert.ToInt32(mapWidth * curScale - 360);
        maxX = -360;
        maxY = System.Convert.ToInt32(mapHeight * curScale - 640);
        minY = 640;
        // The drag delta is added before clamping, so a drag past an edge stops at the bound.
        this.goWorldMap.transform.localPosition = new Vector3(FixedX(this.goWorldMap.transform.localPosition.x + move.x), FixedY(this.goWorldMap.transform.localPosition.y + move.y), 0);
        // Scale is applied after the bounds are recomputed, because both the bounds and the scale
        // use the new curScale.
        this.goWorldMap.transform.localScale = new Vector3(curScale, curScale, curScale);
    }

    void OnBtnSmall() {
        float oldScale = curScale;
        curScale -= 0.2f;
        if (curScale < 0.4f) {
            curScale = 0.4f;
        }
        this.goWorldMap.transform.localPosition *= curScale / oldScale;
        RecalcMaxPos(Vector2.zero);
    }

    /// <summary>
    /// If neither source yields a prefab, nothing is built and the three buttons stay hidden.
    /// </summary>
    IEnumerator ShowWorldMap() {
        btnBig.gameObject.SetActive(false);
        btnSmall.gameObject.SetActive(false);
        btnMyPos.gameObject.SetActive(false);

        // Ratio of the screen's height/width to 720x1280, never below 1. Example: 1080x2340 gives
        // 1684800/1382400 = 1.21875, while 1080x1920 gives 1.
        camRate = 720f * Screen.height / (Screen.width * 1280);
        camRate = Mathf.Max(1, camRate);
        GameObject prefab = null;

        AssetBundle ab = null;
        // The bundle must be prepared before LoadAssetBundle can return it.
        if (ResMgr.cs.AssetBundleNeedPrepare("map/worldmap")) {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle("map/worldmap"));
        }
        ab = ResMgr.cs.LoadAssetBundle("map/worldmap");

        if (ab != null) {
            prefab = ab.LoadAsset<GameObject>("worldmap");
        }

        // Resources is used whenever the bundle or the asset inside it is missing.
        if (prefab == null) {
            prefab = Resources.Load("worldmap") as GameObject;
        }
        if (prefab != null) {
            goWorldMap = GameObject.Instantiate(prefab);
            if (ab != null) {
                // Unload(false) drops the bundle but keeps the assets the new instance already
                // uses.
                ab.Unload(false);
            }
            goWorldMap.transform.parent = this.dragObj.transform;
            goWorldMap.transform.localScale = Vector3.one;
            goWorldMap.transform.localPosition = Vector3.zero;

            mapWidth = goWorldMap.GetComponent<Tiled2Unity.TiledMap>().MapWidthInPixels;
            mapHeight = goWorldMap.GetComponent<Tiled2Unity.TiledMap>().MapHeightInPixels;

            // Sizing the event widget to the map lets taps and drags land anywhere on it.
            this.dragObj.GetComponent<UIWidget>().width = mapWidth;
            this.dragObj.GetComponent<UIWidget>().height = mapHeight;
            

            // Sizes are rounded and cut to multiples of 4. With camRate 1.21875: 877.5 rounds to
            // 878, then 876; 1560 stays 1560.
            RenderTexture rt = new RenderTexture(Convert.ToInt32(720f * camRate) / 4 * 4, Convert.ToInt32(1280f * camRate)/ 4 * 4, 32, RenderTextureFormat.Default);
            rtMap = rt;
            camMap.targetTexture = rt;

            texMap.mainTexture = rt;
            texMap.width = rt.width;
            texMap.height = rt.height;

            // Pulls the map from offset zero into the bounds before any marker is placed.
            RecalcMaxPos(Vector2.zero);


            //生成自己
            objSelf.transform.parent = goWorldMap.transform;
            GameObject goRole = GameObject.Instantiate(Resources.Load("prefab/roleInMap")) as GameObject;
            goRole.transform.parent = objSelf.transform;
            goRole.transform.localPosition = new Vector3(0, -10);
            goRole.transform.localScale = Vector3.one;
            //新角色
            RoleProxy newRole = new RoleProxy();
            newRole.pos = DaldeDor.WorldProxy.instance.mainRole.pos;
            newRole.move = new EntityMoveData();
            newRole.move.gridNext = newRole.pos.grid.GetPosAt(EDir.Down, 1);
            newRole.move.faceDir = 2;
            newRole.move.moving = true;
            newRole.move.moveSpeed = 100;
            newRole.move.moveAct = 0;
            newRole.visual = DaldeDor.WorldProxy.instance.mainRole.visual;

            // Only RoleAni is then driven, via SetRoleEntity with newRole.
            GameObject.Destroy(goRole.GetComponent<RoleMonitor>());
            GameObject.Destroy(goRole.GetComponent<EntityMoveMonitor>());
            goRole.GetComponent<RoleAni>().SetRoleEntity(newRole);

            //宠物定位
            if (myPetInfo != null && myPetInfo.locationList != null) {
                Debug.Log("petInfoLocation " + myPetInfo.locationList.Count);
                GameObject goPrefab = Resources.Load("prefab/petLocationInMap") as GameObject;
                for (int i = 0; i < myPetInfo.locationList.Count; i++) {
                    MapInfo map = MapInfo.GetInfo(myPetInfo.locationList[i]);
                    Debug.Log("petInfoLocationMap ");
                    if (map != null) {
                        Debug.Log("petInfoLocationMapName=" + map.GetName() + "@" + map.wname);

                        // Each map's wname doubles as the scene object name of its Tiled
                        // rectangle.
                        GameObject goObj = GameObject.Find(map.wname);
                        if (goObj != null) {

                            Debug.Log("FindMapObj ");

                            Tiled2Unity.RectangleObject rect = goObj.GetComponent<Tiled2Unity.RectangleObject>();
                            Vector3 pos = new Vector3(rect.TmxPosition.x + rect.TmxSize.x / 2, -rect.TmxPosition.y - rect.TmxSize.y / 2); ;

                            GameObject goPetMap = GameObject.Instantiate(goPrefab, goWorldMap.transform);
                            goPetMap.transform.localScale = Vector3.one;
                            goPetMap.transform.localPosition = pos + new Vector3(3, 0);
                        } else {
                            Debug.Log("MapObjNotFound " + map.GetName());
                        }
                    }
                }
            }

            // Centres on the player first. A requested location then re-centres over it.
            OnBtnMyPos();


            if (!string.IsNullOrEmpty(location)) {
                Locate(location);
            }

            btnBig.gameObject.SetActive(true);
            btnSmall.gameObject.SetActive(true);
            btnMyPos.gameObject.SetActive(true);
        }
        yield return null;
    }

    /// <summary>
    /// Looks up by object name; an unknown name changes nothing.
    /// </summary>
    void Locate(string wname) {
        if (goWorldMap == null) {
            return;
        }
        GameObject goObj = GameObject.Find(wname);
        if (goObj != null) {
            Tiled2Unity.RectangleObject rect = goObj.GetComponent<Tiled2Unity.RectangleObject>();
            Vector3 pos = new Vector3(rect.TmxPosition.x + rect.TmxSize.x / 2, -rect.TmxPosition.y - rect.TmxSize.y / 2); ;

            goLocation.SetActive(true);
            goLocation.transform.parent = goWorldMap.transform;
            goLocation.transform.localScale = Vector3.one;
            goLocation.transform.localPosition = pos + new Vector3(3, 0);
            goWorldMap.transform.localPosition = new Vector3(FixedX(-pos.x * curScale), FixedY(-pos.y * curScale));
        }
    }

    void OnMapDrag() {
        if (goWorldMap == null) {
            return;
        }
        // Dividing by the dialog scale turns screen pixels into UI units.
        Vector2 moveVec = UICamera.currentTouch.delta / DlgUtil.dlgScale.x;
        RecalcMaxPos(moveVec);
    }

    void OnTap() {
        if (goWorldMap == null) {
            return;
        }
        //把推点击位置转换到地图上的位置
        Vector2 v = UICamera.currentTouch.pos;
        // Turns the touch into an offset from screen centre with y pointing down. For example,
        // (690,810) on 1080x1920 gives (150,150), or (100,100) after dividing by a dialog scale of
        // 1.5.
        v = new Vector2(v.x - Screen.width / 2, Screen.height / 2 - v.y);
        //把整个转过来
        v = v / DlgUtil.dlgScale.x;
        //地图位置
        v.x -= goWorldMap.transform.localPosition.x;
        v.y += goWorldMap.transform.localPosition.y;
        //地图缩放
        v = v / goWorldMap.transform.localScale.x;

        // Every rectangle containing the point counts as a hit.
        List<Tiled2Unity.RectangleObject> listTap = new List<Tiled2Unity.RectangleObject>();
        Tiled2Unity.RectangleObject[] rects = goWorldMap.GetComponentsInChildren<Tiled2Unity.RectangleObject>();
        foreach (Tiled2Unity.RectangleObject a in rects) {
            if (PosInRect(v, a)) {
                listTap.Add(a);
            }
        }
        // Adds rectangles that overlap any hit. This goes one level deep, and the same rectangle
        // can be queued once per overlapping hit.
        List<Tiled2Unity.RectangleObject> listAdd = new List<Tiled2Unity.RectangleObject>();
        foreach (Tiled2Unity.RectangleObject a in rects) {
            if (listTap.Contains(a)) {
                continue;
            }
            foreach (Tiled2Unity.RectangleObject b in listTap) {
                if (RectOverlap(b, a)) {
                    listAdd.Add(a);
                }
            }
        }
        // Contains removes those repeats.
        foreach (Tiled2Unity.RectangleObject a in listAdd) {
            if (!listTap.Contains(a)) {
                listTap.Add(a);
            }
        }

        // Show opens nothing when the list is empty.
        DlgWorldMapIntro.Show(listTap);
    }

    /// <summary>
    /// Edges count as inside.
    /// </summary>
    bool PosInRect(Vector2 pos, Tiled2Unity.RectangleObject rect) {
        if (pos.x >= rect.TmxPosition.x && pos.y >= rect.TmxPosition.y && pos.x <= rect.TmxPosition.x + rect.TmxSize.x && pos.y <= rect.TmxPosition.y + rect.TmxSize.y) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rectangles whose edges only touch still count as overlapping.
    /// </summary>
    bool RectOverlap(Tiled2Unity.RectangleObject r1, Tiled2Unity.RectangleObject r2) {
        return !(r1.TmxPosition.x + r1.TmxSize.x < r2.TmxPosition.x || r1.TmxPosition.y > r2.TmxPosition.y + r2.TmxSize.y
                    || r2.TmxPosition.x + r2.TmxSize.x < r1.TmxPosition.x || r2.TmxPosition.y > r1.TmxPosition.y + r1.TmxSize.y);
    }

    void OnBtnBack() {
        Destroy(this.gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    /// <summary>
    /// Restores the regular map and frees the render texture.
    /// </summary>
    void OnDestroy() {
        MapMonitor.EnableMap(true);
        if (rtMap != null) {
            rtMap.Release();
            Destroy(rtMap);
        }
    }

    void SetLocation(string loc) {
        this.location = loc;
    }

    void SetPetLocation(PetInfo pet) {
        this.myPetInfo = pet;
    }

    void Update() {
    }

    /// <summary>
    /// The location is stored before ShowWorldMap reads it after loading.
    /// </summary>
    public static void Show(string location = null) {
        GameObject ret = DlgUtil.ShowDlg("Dlg/DlgWorld");
        DlgWorld cs = ret.GetComponent<DlgWorld>();
        cs.SetLocation(location);
    }
    
    public static void ShowPetLocation(PetInfo petInfo) {
        GameObject ret = DlgUtil.ShowDlg("Dlg/DlgWorld");
        DlgWorld cs = ret.GetComponent<DlgWorld>();
        cs.SetPetLocation(petInfo);
    }
}
