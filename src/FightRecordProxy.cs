/*
 * Replays a recorded fight from JSON. Parse loads the record, builds a FightProxy from the first
 * record node with an adapter bound to it, and flips the watched side when the main role's
 * MonitorFightPos is 1. OnAllNodesPlayed then hands out the remaining nodes one at a time: each
 * goes to the adapter, then to the given GameObject as an "On<proto>" message. After a
 * non-"FightNodes" node, the next advance is deferred to the following Update, so Update must run
 * each frame with the same GameObject.
 */
using System;
using UnityEngine;
using DaldeDor;
using LitJson;
using Object = UnityEngine.Object;

public class FightRecordProxy : FightRecord
{
  public FightProxy fight;

  private FightAdapter adpter;
  /// <summary>
  /// Index of the node last handed out. It starts at 0 because Parse already used node 0 to build
  /// the fight.
  /// </summary>
  private int curNodesIdx = 0;
  /// <summary>
  /// Set after a non-"FightNodes" node. The next Update clears it and advances exactly once.
  /// </summary>
  private bool callAllNodesPlayedOnUpdate = false;

  public FightRecordProxy()
  {
  }

  public void Parse(JsonData json)
  {
    this.FromJsonData(json);
    fight = new FightProxy();
    adpter = new FightAdapter(this.fight);
    // Requires FromJsonData to have filled recordNodes with at least one node.
    fight.FromJsonData(recordNodes[0]);

    fight.CalcMonitorFightPos(WorldProxy.instance.mainRole.id.serial);

    if (WorldProxy.instance.mainRole.propMgr.GetPropInt("MonitorFightPos") == 1)
    {
      // 记录是从wantFightPos为0的视角看的
      // 所以如果主角的wantFightPos是1，则需要左右调换
      fight.monitorFightSide = 1;
      fight.enemyFightSide = 0;
    }
  }

  public void OnAllNodesPlayed(GameObject go)
  {
    if (Application.isEditor)
      Debug.Log("FightRecordProxy OnAllNodesPlayed " + curNodesIdx);
    // Increments before the bounds check. Once past the end, later calls still increment but send
    // nothing.
    curNodesIdx++;
    if (curNodesIdx < recordNodes.Count)
    {
      JsonData nodeData = recordNodes[curNodesIdx];
      WorldEvent evt      = new WorldEvent();
      evt.eventName       = (string) nodeData["proto"];
      evt.json            = nodeData;
      // The adapter gets the node before any receiver of the message runs.
      adpter.OnFightProtocol(nodeData);
      go.SendMessage("On"+evt.eventName,evt,SendMessageOptions.DontRequireReceiver);
      if (evt.eventName != "FightNodes") // 不能在当前帧播放下一批Nodes！达不到效果
      {
        callAllNodesPlayedOnUpdate = true;
      }
    }
  }

  public void Update(GameObject go)
  {
    if (callAllNodesPlayedOnUpdate)
    {
      // Cleared before the call because OnAllNodesPlayed may set it again. That chains one
      // non-"FightNodes" node per frame.
      callAllNodesPlayedOnUpdate = false;
      OnAllNodesPlayed(go);
    }
  }
}
