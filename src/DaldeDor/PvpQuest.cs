/*
 * Defines PvP quest templates and a role's PvP quests. Each PvpQuestInfo registers itself at Init
 * in questsInType under its tp. The static helpers use that registry to pick a quest of a type at
 * random or by a wrapping index, or to find a quest's position. A PvpQuest keeps its progress in
 * dt and is done when dt reaches its template's target; PvpQuestMgr searches, counts and advances
 * these quests, calling UpdateData after each change.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace DaldeDor {
	public class PvpQuestInfo : StaticInfo {
		/// <summary>
		/// Filled only by Init, in Init call order, so a type key exists only once it holds at
		/// least one quest.
		/// </summary>
		public static Dictionary<int, List<PvpQuestInfo>> questsInType = new Dictionary<int, List<PvpQuestInfo>> ();
		public int tp = 0;		//0 捉宠 1 战胜 2 捕获宠物和战胜玩家的总数
		public int target = 0;	//判定目标
		public int box_color = 0;		//爆箱的颜色 0 无 1 蓝 2 紫 3橙
		public int tz_color = 0;		//掉甜心的颜色 0 无 1 蓝 2 紫 3 橙
		public int tz_cnt = 0;		//掉甜心的数量
		public int bp = 0;		//完成任务奖励巴比
		public int score = 0;   //奖励的pvp分数
		public static PvpQuestInfo GetInfo(int id) {
			return InfoMgr<PvpQuestInfo>.GetInfo (id);
		}
		public override void Init ()
		{
			base.Init ();
			if (!questsInType.ContainsKey (tp)) {
				questsInType.Add (tp, new List<PvpQuestInfo> ());
			}
			questsInType [tp].Add (this);
		}
		public static int GetRandomQuestInType(int nType) {
			if (questsInType.ContainsKey (nType)) {
				return questsInType [nType] [MyRandom.Rand (questsInType [nType].Count)].id;
			}
			return 0;
		}
		public static int GetQuestInTypeByIdx(int nType, int idx) {
			if (questsInType.ContainsKey (nType)) {
				// idx wraps by the list size, so with 3 quests of a type, idx 4 returns the second
				// one.
				return questsInType [nType] [idx % questsInType [nType].Count].id;
			}
			return 0;
		}
		/// <summary>
		/// Returns the quest's position in its type's list, or -1 if the id has no template.
		/// </summary>
		public static int GetQuestIdx(int qId) {
			PvpQuestInfo qInfo = PvpQuestInfo.GetInfo (qId);
			if (qInfo == null) {
				return -1;
			}
			if (PvpQuestInfo.questsInType.ContainsKey (qInfo.tp)) {
				for (int i = 0; i < PvpQuestInfo.questsInType[qInfo.tp].Count; i++) {
					if (PvpQuestInfo.questsInType [qInfo.tp] [i].id == qId) {
						return i;
					}
				}
			}
			return -1;
		}
	}

	public class PvpQuest : RoleObjData {
        public PvpQuest() {
		}
        public PvpQuestInfo info
        {
            get {
                return InfoMgr<PvpQuestInfo>.GetInfo(id);
            }
        }
        public bool IsDone() {
            return this.dt >= this.info.target;
        }
        public override bool ValidTest()
        {
            return this.info != null;
        }
	}
    public class PvpQuestMgr : RoleObjDataMgr<PvpQuest>
    {
		public PvpQuestMgr() {
        }
		public bool HasQuest(int qId) {
			return null != FindData (
				(PvpQuest q) => { if (q.info.id == qId) return true; return false; }
			);
		}
		public int CountInType(int tp) {
			int cnt = 0;
			DoEach ((PvpQuest q) => {
				if (q.info.tp == tp)
					++cnt;
			});
			return cnt;
		}
		/// <summary>
		/// Returns the first match FindData reaches, or null.
		/// </summary>
		public PvpQuest GetQuestByType(int tp) {
			return FindData ((PvpQuest q) => {
				if (q.info.tp == tp) {
					return true;
				} return false;
			});
		}
		public bool QuestTargetReached(int questId) {
			PvpQuest quest = FindById (questId);
			if (null == quest)
				return false;
			return quest.dt >= quest.info.target;
		}
		/// <summary>
		/// add score to the dt of the first quest of type 2, using for win pvp
		/// </summary>
		/// <param name="score">Score.</param>
		public void AddQuestScore(int score) {
			PvpQuest pvpQuest = GetQuestByType (2);
			if (pvpQuest != null) {
				pvpQuest.dt += score;
				UpdateData (pvpQuest);
			}
		}
		/// <summary>
		/// Position follows the enumeration order of table.Values, not quest ids.
		/// </summary>
		public PvpQuest GetQuestByIdx(int idx) {
			int i = 0;
			foreach (PvpQuest pvpQuest in this.table.Values) {
				if (i == idx) {
					return pvpQuest;
				}
				i++;
			}
			return null;
		}
		public bool HasQuestDone() {
			foreach (PvpQuest pvpQuest in this.table.Values) {
				if (pvpQuest.IsDone ()) {
					return true;
				}
			}
			return false;
		}
			
		/// <summary>
		/// Progress is added only while the target is unreached and may pass it; a done or missing
		/// quest returns false with nothing changed.
		/// </summary>
		public bool UpdateQuestProgress(int questId, int delta) {
            PvpQuest quest = FindById(questId);
			if (quest != null && !quest.IsDone()) {
				quest.dt += delta;
                UpdateData(quest);
				return true;
			}
			return false;
		}
    }
}
