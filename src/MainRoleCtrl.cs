/*
 * Drives the player's role on the map. It turns taps into path moves, sends the player's intents
 * to the server as JSON, and keeps the map scrolled onto the camera target. The static cs points
 * at the live instance. camObj is the object the map follows: this role by default, or whatever
 * SetCameraFollowEntity picks. Each LateUpdate first applies the held move direction with
 * CheckMoveDir, then positions mapRoot with CalcMapRootPos. That method recomputes the static wall
 * bounds and clamps to them, or centres the map on an axis where it fits on screen.
 */
using System;
using UnityEngine;
using DaldeDor;
using LitJson;

[SLua.CustomLuaClass]
public class MainRoleCtrl : MonoBehaviour
{
	public static MainRoleCtrl cs = null;

  GameObject mapRoot;
	GameObject goViewMask;
	
	/// <summary>
	/// Time of the last accepted tap, used for the 0.5 s debounce in Tap2Move.
	/// </summary>
	float timeTapLast;

  /// <summary>
  /// Bounds for mapRoot's local position, recomputed by CalcWall on every CalcMapRootPos call.
  /// </summary>
  public static float leftWall;
  public static float rightWall;
  public static float topWall;
  public static float bottomWall;

  RoleProxy mainRole;

  /// <summary>
  /// Direction of the last blocked move, or -1. It lets the bump sound play once per new direction.
  /// </summary>
  int lastWantMoveDir = -1;

  public static GameObject camObj;// 总是指向当前的camera目标（可能为主角，可能跟随飞鸟）

	void Awake()
	{
    cs = this;
	}

  void OnDestroy()
  {
    if (cs == this)
    {
      cs = null;
    }
  }

  public void OnTapRole(RoleProxy role)
  {
    if (role.IsMainRole())
    {
      DlgShortcut.Show(role);
    }
    else
    {
      JsonData tapRole = new JsonData();
      tapRole["role"] = role.id.ToJsonData();
      WorldProxy.instance.SendDataToServer("TapRole", tapRole);
      WorldProxy.instance.GetRoleCard(role.id.serial);
    }
  }
  
  public void Tap2Move()
  {
    // Taps within 0.5 s of the last accepted one are dropped. The time is stored before the lock
    // check, so a tap while locked still restarts the window.
    if (Time.realtimeSinceStartup - timeTapLast < 0.5f)
    {
      return;
    }
    timeTapLast			= Time.realtimeSinceStartup;

    if (mainRole.lockByScript > 0)
    {
      return;
    }

    // Paths are started only while no move step is active.
    if(mainRole.move.moveAct == 0)
    {
      GridPos gp = TouchPos2Grid(UICamera.currentTouch.pos);
      mainRole.FindPathTo(gp);
      mainRole.StartMoveOnPath();
    }
  }

  //************* 本地发生 ******************

  public void OnTapNpc(NpcProxy npc)
  {
    WorldProxy.instance.SendDataToServer("TapNpc","npc",npc.id.serial);
    Tap2Move();
  }

  public void WantChatToNpc(NpcProxy npc = null)
  {
    // Falls back to the NPC the role faces. If there is none, nothing is sent.
    if (npc == null)
    {
      npc = mainRole.GetNpcFaced();
    }
    if(npc != null)
    {
      JsonData json         = new JsonData();
      json["npc_id"]        = npc.npc_id;
      json["id"]            = npc.id.ToJsonData();
      WorldProxy.instance.SendDataToServer("TalkToNpc",json);
    }
  }

  public void WantBuy()
  {
    NpcProxy npc = mainRole.GetNpcFaced();
    if (npc != null)
    {
      JsonData json         = new JsonData();
      json["id"]            = npc.id.ToJsonData();
      json["npc_id"]        = npc.npc_id;
      WorldProxy.instance.SendDataToServer("BuyFromNpc",json);
    }
  }
  
  public void WantSell()
  {
    NpcProxy npc = mainRole.GetNpcFaced();
    if (npc != null)
    {
      JsonData json         = new JsonData();
      json["id"]            = npc.id.ToJsonData();
      json["npc_id"]        = npc.npc_id;
      WorldProxy.instance.SendDataToServer("SellToNpc",json);
    }
  }

  public void WantCastSkill(int skill_id)
  {
    JsonData json   = new JsonData();
    json["id"]      = mainRole.id.ToJsonData();
    json["skill"]   = skill_id;
    WorldProxy.instance.SendDataToServer("CastSkill",json);
  }

  public void WantUseItem(int item_id)
  {
    JsonData json = new JsonData();
    json["id"]    = mainRole.id.ToJsonData();
    json["item"]  = item_id;
    WorldProxy.instance.SendDataToServer("UseItem",json);
  }
  
  public void WantPick()
  {
    JsonData json			= new JsonData();
    json["id"]				= mainRole.id.ToJsonData();
    json["pick"]			= mainRole.GetValidPickFaced();
    WorldProxy.instance.SendDataToServer("Pick",json);
  }

  public void WantFish()
  {
    DlgSelectFishTool.Show();
  }

  public void WantCrashTree()
  {
    JsonData json            = new JsonData();
    json["id"]                 = mainRole.id.ToJsonData();
    WorldProxy.instance.SendDataToServer("CrashTree",json);
  }

  // 一旦在地图上则调用
  public void Start()
  {
    name						= "MainRole";
    // Assumes mapRoot is this object's grandparent.
    mapRoot						= transform.parent.parent.gameObject;
    mainRole = WorldProxy.instance.mainRole;

    camObj = gameObject;

    CalcWall(mapRoot.transform);
  }

  public static void SetRide(int newRide)
  {
    if (cs != null)
    {
      // A map with ride_type above 0 blocks mounting but still allows newRide 0. Nothing is sent
      // while cs is null.
      if (newRide > 0 && WorldProxy.instance.mainRole.myMap.info.ride_type > 0)
      {
        DlgMsg.Show(StrInfo.GetFormatVal("此地禁止使用坐骑"));
        return;
      }
      WorldProxy.instance.SendDataToServer("ChangeRide", "ride", newRide);
    }
  }

  public void ToggleRide()
  {
    WorldProxy.instance.mainRole.ToggleRide();
    gameObject.GetComponent<RoleAni>().SetRoleEntity(WorldProxy.instance.mainRole);
  }

  static void CalcWall(Transform mapRootTransform)
  {
    if (WorldProxy.instance == null || WorldProxy.instance.curMap == null)
    {
      return;
    }

    // Example with dlgScale 1, map 2000 px wide, mapRoot scale 1: rightWall=-360 and
    // leftWall=360-2000=-1640, so x is clamped to [-1640, -360].
    rightWall   = -360 * DlgUtil.dlgScale.x;
    leftWall    = 360 * DlgUtil.dlgScale.x - WorldProxy.instance.curMap.pixelWidth * mapRootTransform.localScale.x;
    topWall     = -640 * DlgUtil.dlgScale.y + WorldProxy.instance.curMap.pixelHeight * mapRootTransform.localScale.y;
    bottomWall  = 592 * DlgUtil.dlgScale.y;
  }


	
	void OnTriggerEnter(Collider collider)
  {
  }

	public void Update ()
	{
  }

  public void OnReachedNextGrid()
  {
  }

	public void OnMoveOnPathReachedEnd()
	{
	}

  public void OnRoleStateChanged()
  {
    if (mainRole != null && mainRole.stateInMap == MAPROLESTATE.NORMAL)
    {
      UIMapInteractive.cs.CheckMainRoleState();
    }
  }

  public void CheckMoveDir()
  {
    mainRole = WorldProxy.instance.mainRole;
    // Held-direction movement applies only in normal map state under manual control.
    if (mainRole != null && mainRole.stateInMap == MAPROLESTATE.NORMAL && mainRole.moveCtrlBy == MOVECTRLBY.MANUAL)
    {
      if (mainRole.move.moveAct == 0)
      {
        // A pending tap path takes priority over the held direction.
        if (mainRole.tapMovePath.Count == 0)
        {
          WorldProxy.instance.mainRole.WantMove(UIMoveCtrl.curWantMove);
          // An unchanged grid after WantMove means the move was blocked. The sound plays only when
          // the blocked direction differs from the last one and is not -1.
          if (mainRole.pos.grid == mainRole.move.gridNext)
          {
            if (lastWantMoveDir != UIMoveCtrl.curWantMove && UIMoveCtrl.curWantMove != -1)
            {
							ResMgr.PlaySndForCond("地图撞墙");
            }
            lastWantMoveDir = UIMoveCtrl.curWantMove;
          }
        }
      }
      else
      {
        // While a move step is active, the wanted move is cancelled.
        WorldProxy.instance.mainRole.CancelWantMove();
      }
    }
  }

  public GridPos Mouse2Grid()
  {
    // Converts the mouse offset from screen centre into map pixels (minus mapRoot's offset,
    // divided by its scale), then into 32-pixel grid cells, with y inverted. Example: width 1000,
    // mouse x 500, mapRoot x -1000, scale 1 gives 1000/32 = grid 31.
    return new GridPos()
    {
      x = Convert.ToInt32((Input.mousePosition.x - Screen.width / 2 - mapRoot.transform.localPosition.x) / mapRoot.transform.localScale.x) / 32,
      y = Convert.ToInt32((mapRoot.transform.localPosition.y - Input.mousePosition.y + Screen.height / 2) / mapRoot.transform.localScale.y) / 32,
    };
  }

  /// <summary>
  /// Same conversion as Mouse2Grid, applied to a given touch position.
  /// </summary>
  public GridPos TouchPos2Grid(Vector3 touchPos)
  {
    return new GridPos()
    {
      x = Convert.ToInt32((touchPos.x - Screen.width / 2 - mapRoot.transform.localPosition.x) / mapRoot.transform.localScale.x) / 32,
      y = Convert.ToInt32((mapRoot.transform.localPosition.y - touchPos.y + Screen.height / 2) / mapRoot.transform.localScale.y) / 32,
    };
  }

  public static Vector3 World2UI(Vector3 pos)
  {
    // Offset from screen centre. Screen.width/2 is integer division, and z is dropped.
    return new Vector3(pos.x - Screen.width / 2, pos.y - Screen.height / 2);
  }

  public void Blink(GridPos pos)
  {
    JsonData json         = new JsonData();
    json["id"]            = mainRole.id.ToJsonData();
    EntityPosData newPos  = new EntityPosData();
    newPos.grid           = pos;
    newPos.mapId          = mainRole.pos.mapId;
    newPos.mapInstanceId  = mainRole.pos.mapInstanceId;
    json["pos"]           = newPos.ToJsonData();
    WorldProxy.instance.SendDataToServer("EntityPos",json);
  }

  public void SendKeyDownToServer(KeyCode key)
  {
    JsonData json         = new JsonData();
    json["cmd"]           = "KeyDown";
    json["key"]           = key.ToString();
    WorldProxy.instance.SendJsonToServer(json);
  }

  private void LateUpdate()
  {
    CheckMoveDir();	
    AdjustMapRootPos();
  }

  public static void AdjustMapRootPos()
  {
    // Skipped while the map is loading or any needed reference is missing.
    if (cs == null || WorldProxy.instance == null || WorldProxy.instance.curMap == null || MapMonitor.cs.bLoading || camObj == null)
    {
      return;
    }
    {
      // Errors go to ResMgr.sw when it exists instead of propagating out of LateUpdate.
      try
      {
        cs.mapRoot.transform.localPosition = CalcMapRootPos(camObj.transform.localPosition, cs.mapRoot.transform);
      }
      catch (Exception ex)
      {
        if (ResMgr.sw != null) ResMgr.sw.WriteLine("AdjustMapRootPos {0}\n{1}", ex.Message, ex.StackTrace);
        if (ResMgr.sw != null) ResMgr.sw.Flush();
      }
    }
  }

  public static Vector3 CalcMapRootPos(Vector3 mainRolePos, Transform mapRootTransform)
  {
    // Negating the target position scrolls the map so the target sits at the centre before
    // clamping.
    Vector3 pos = new Vector3(-mainRolePos.x * mapRootTransform.localScale.x, -mainRolePos.y * mapRootTransform.localScale.y, 0f);
    CalcWall(mapRootTransform);

    // The x clamp applies only when the scaled map is wider than the screen. Otherwise the map is
    // centred: a 600 px map at scale 1 gives x=-300.
    if (WorldProxy.instance.curMap.pixelWidth * mapRootTransform.localScale.x > Screen.width)
    {
      if (pos.x > rightWall)
      {
        pos.x = rightWall;
      }
      if (pos.x < leftWall)
      {
        pos.x = leftWall;
      }
    }
    else
    {
      pos.x = -WorldProxy.instance.curMap.pixelWidth * mapRootTransform.localScale.x / 2;
    }

    // On y, bottomWall is the lower bound and topWall the upper one, the reverse of the x pair's
    // orientation.
    if (WorldProxy.instance.curMap.pixelHeight * mapRootTransform.localScale.y > Screen.height)
    {
      if (pos.y < bottomWall)
      {
        pos.y = bottomWall;
      }
      if (pos.y > topWall)
      {
        pos.y = topWall;
      }
    }
    else
    {
      pos.y = WorldProxy.instance.curMap.pixelHeight * mapRootTransform.localScale.y / 2;
    }
    return pos;
  }

  void OnEnable()
  {
    if (ResMgr.sw != null) ResMgr.sw.WriteLine("mainrolectrlonenable");
    if (ResMgr.sw != null) ResMgr.sw.Flush();

    // Each step is followed by a flushed log line, so the log shows how far enabling got.
    DlgDarking.BeginLight();
    if (ResMgr.sw != null) ResMgr.sw.WriteLine("lightdone");
    if (ResMgr.sw != null) ResMgr.sw.Flush();

    UIMap.Show(true);
    if (ResMgr.sw != null) ResMgr.sw.WriteLine("onenabledone");
    if (ResMgr.sw != null) ResMgr.sw.Flush();
  }

  private void OnMainRoleStop()
  {
    UIMapInteractive.cs.CheckMainRoleState();
  }

  private void OnMainRoleJump()
  {
    ResMgr.PlaySndForCond("地图跳跃");
  }

  public static void SetCameraFollowEntity(EntityProxy ent)
  {
    if (ent == null || ent.view == null)
    {
      // Falls back to this role. This requires cs to be set.
      camObj = cs.gameObject;
    }
    else
    {
      // If view is not a GameObject, camObj becomes null and AdjustMapRootPos stops moving the
      // map.
      camObj = ent.view as GameObject;
    }
  }
}
