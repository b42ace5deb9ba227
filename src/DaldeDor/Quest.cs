/*
 * Tracks a role's quests with dt as the state: an absent quest reads as -1, values from 0 up to
 * below 1000000000 mean in progress, and a value at or above that is the completion timestamp.
 * QuestInfo registers each template at Init with its npc and in questsInGroup. Quest keeps
 * per-quest properties in propMgr, saved as a JSON string in "prop", and fills description
 * placeholders from them. QuestMgr wraps the stored table with a curQuests index of in-progress
 * quests, which SetQuestState, AbandonQuest and ClearQuestById keep in step.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;

namespace DaldeDor {
    /// <summary>
    /// Values of QuestMgr.GetQuestState: -1 not taken, 0 taken (AcceptQuest), a timestamp when done.
    /// </summary>
    public static class QuestState {
        public const int hasGet = 0;
    }

    public class QuestInfo: StaticInfo {
        public string lua = string.Empty;

		/// <summary>
		/// Built by Init from templates whose group is above 0, in Init order.
		/// </summary>
		public static Dictionary<int, List<QuestInfo>> questsInGroup = new Dictionary<int, List<QuestInfo>>();
		
		public int next = 0;
		public int group = 0;
		public int recycle = 0;
		public int npc = 0;
		public int hide = 0;
		public string wname = null;
         
        public static QuestInfo GetInfo(int itemId) {
            return InfoMgr<QuestInfo>.GetInfo(itemId);
        }

		public static List<QuestInfo> GetInfoList() {
			return new List<QuestInfo>(InfoMgr<QuestInfo>.table.Values);
		}
		
        /// <summary>
        /// Ids below 100000 are main-story quests, which get the "Monitor" property when first
        /// taken.
        /// </summary>
        public bool IsMainStory() {
            return id < 100000;
        } 

        public override void Init() {
            base.Init();
			if (npc > 0) {
				NpcBaseInfo npcInfo = NpcBaseInfo.GetInfo (npc);
				if (npcInfo != null) {
					if (npcInfo.quests == null) {
						npcInfo.quests = new List<QuestInfo> ();
					}
					npcInfo.quests.Add (this);
				}
			}
			if (group > 0) {
				if (!questsInGroup.ContainsKey(group)) {
					questsInGroup.Add(group, new List<QuestInfo>());
				}
				questsInGroup[group].Add(this);
			}
        }
    }

    public class Quest: RoleObjData {
        private QuestInfo _info;
        public PropMgr propMgr = new PropMgr();

        public Quest() {
        }

        public override bool ValidTest() {
            return this.info != null;
        }

		public int GetState() {
			return dt;
		}

        public override void FromJsonData(JsonData jData) {
            base.FromJsonData(jData);
            // "prop" holds the properties as a JSON string inside the row, so it is parsed a
            // second time.
            JsonData propJson = JsonMapper.ToObject((string)jData["prop"]);
            propMgr.FromJsonData(propJson);
        }

        public override JsonData ToJsonData() {
            JsonData jData = base.ToJsonData();
            jData["prop"] = this.propMgr.ToJsonData().ToJson();
            return jData;
        }

        public QuestInfo info {
            get {
                if (_info == null) {
                    _info = QuestInfo.GetInfo(id);
                }
                return _info;
            }
        }

		/// <summary>
		/// Doubles backslashes and escapes single quotes so the value can sit inside a quoted SQL
		/// literal.
		/// </summary>
		private static string EscapeSql(string value) {
			if (value == null)
				return null;
			return value.Replace ("\\", "\\\\").Replace ("'", "\\'");
		}

        public override string GetSqlInsert() {
            string sql = base.GetSqlInsert();
            // Appends the properties as a quoted prop column to the base statement.
            sql += string.Format(",prop='{0}'", EscapeSql(propMgr.ToJsonData().ToJson()));
            return sql;
        }

        public override string GetSqlUpdate() {
            string sql = base.GetSqlUpdate() + string.Format(",prop='{0}'", EscapeSql(propMgr.ToJsonData().ToJson()));
            return sql;
        }

		public string GetProgress() {
			return propMgr.GetProp ("Prog");
		}
		public int GetRemainSeconds() {
			return propMgr.GetPropInt ("Expire") - Timer.TimestampNow ();
		}

		/// <summary>
		/// The template's wname wins over a "Map" property; with neither, this returns null.
		/// </summary>
		public string GetLocationMapName() {
			if (!string.IsNullOrEmpty(info.wname)) {
				return info.wname;
			}
			int mapId = this.propMgr.GetPropInt ("Map");
			if (mapId > 0) {
				return MapInfo.GetInfo (mapId).GetName ();
			}
			return null;
		}
        public string GetDesc()
        {
            string desc = info.GetDesc();
            // Each property replaces its {Key} placeholder, resolved by key prefix: "Map2" with
            // value 12 puts the name of map 12 in place of {Map2}, and "NpcQ" is read as an npc
            // id.
            foreach (KeyValuePair<string, string> pair in this.propMgr.properties) {
                if (pair.Key.IndexOf("Map") == 0) {
                    desc = desc.Replace("{" + pair.Key + "}", MapInfo.GetMapName(System.Convert.ToInt32(pair.Value)));
                } else if (pair.Key.IndexOf("Pet") == 0) {
                    desc = desc.Replace("{" + pair.Key + "}", PetInfo.GetPetName(System.Convert.ToInt32(pair.Value)));
                } else if (pair.Key.IndexOf("Item") == 0) {
                    desc = desc.Replace("{" + pair.Key + "}", ItemInfo.GetItemName(System.Convert.ToInt32(pair.Value)));
                } else if (pair.Key.IndexOf("Npc") == 0) {
                    desc = desc.Replace("{" + pair.Key + "}", NpcBaseInfo.GetNpcName(System.Convert.ToInt32(pair.Value)));
                } else {
                    desc = desc.Replace("{" + pair.Key + "}", pair.Value);
                }
            }
            return desc;
        }
    }
	public class QuestMgr : RoleObjDataMgr<Quest> {

		/// <summary>
		/// Holds in-progress quests only, keyed by id; it must change together with AddData and
		/// RemoveData.
		/// </summary>
		private Dictionary<int, Quest> curQuests = new Dictionary<int, Quest>();

		public QuestMgr() {
		}

		/// <summary>
		/// After loading, in-progress quests without a template are removed from storage and the
		/// remaining in-progress ones are indexed in curQuests.
		/// </summary>
		public override void FromJsonData(JsonData json) {
			base.FromJsonData(json);
			List<Quest> quests = GetCurQuests ();
			foreach (Quest quest in quests) {
				if (quest.info == null) {
					Console.WriteLine ("Quest{0} not in table!", quest.id);
					RemoveData (quest.id);
				} else {
					this.curQuests.Add (quest.id, quest);
				}
			}
		}
        /// <summary>
        /// A quest not held counts as state 0, so adding 3 creates it at 3; the computed value is
        /// returned even when SetQuestState refuses it.
        /// </summary>
        public int AddQuestState(int questId, int delta) {
            int curState = GetQuestState(questId);
            if (curState < 0) {
                curState = 0;
            }
            curState += delta;
            SetQuestState(questId, curState);
            return curState;
        }
		public bool SetQuestState(int questId, int newState) {
			return SetQuestState (questId, newState, 0);
		}
		/// <summary>
		/// A new quest is stored only if its template exists, and it enters curQuests when its
		/// state is below 1000000000. An existing quest only moves forward: a state not above the
		/// current one returns false, except that state 0 on a recyclable quest removes it and
		/// recreates it through this same method. Moving to 1000000000 or more drops it from
		/// curQuests.
		/// </summary>
		public bool SetQuestState(int questId, int newState, int questNpc)
		{
			Quest quest = FindById (questId);
			if (quest == null) {
				quest = new Quest ();
				quest.id = questId;
				quest.dt = newState;
				if (quest.info == null) {
					return false;
				} 
				if (questNpc > 0) {
					quest.propMgr.SetProp ("NpcQ", questNpc);
				}
				if (quest.info.IsMainStory ()) {
					quest.propMgr.SetProp ("Monitor", 1);
				}
				if (quest.dt < 1000000000) {
					curQuests.Add (quest.id, quest);
				}
				AddData (quest);
			} else {
				if (quest.dt >= newState) {
					// For example, a quest done at timestamp T with recycle above 0 restarts at
					// state 0 when accepted again; with recycle 0 the call returns false.
					if (newState == 0 && quest.info.recycle > 0) {
						RemoveData (quest);
						curQuests.Remove (questId);
						return SetQuestState (questId, newState, questNpc);
					}
					return false;
				}
				quest.dt = newState;
				UpdateData (quest);
                if (quest.dt >= 1000000000) {
					curQuests.Remove (quest.id);
				}
			}
			return true;
		}
		public int GetQuestState(int questId) {
			Quest quest = FindById (questId);
			if (quest != null) {
				return quest.dt;
			}
			return -1;
		}

        public bool QuestDone(int questId) {
            return GetQuestState(questId) > 1000000000;
        }
		/// <summary>
		/// "NpcQ" is read before the state changes so that the follow-up quest in next is accepted
		/// with the same npc.
		/// </summary>
		public void SetQuestDone(int questId) {
			int questNpc = 0;
			Quest quest = FindById (questId);
			if (quest != null) {
				questNpc = quest.propMgr.GetPropInt ("NpcQ");
			}
			SetQuestState (questId, Timer.TimestampNow ());
			QuestInfo info = QuestInfo.GetInfo (questId);
			if (info != null) {
				if (info.next > 0) {
					AcceptQuest (info.next, questNpc);
				}
			}
		}
		/// <summary>
		/// An unheld quest with a template can always be accepted. A held one can be accepted only
		/// if it is recyclable, finished, and at least recycle minus 1 past its finish timestamp;
		/// recycle 86400 needs a gap of 86399.
		/// </summary>
		public bool CanAccept(int questId) {
			QuestInfo info = QuestInfo.GetInfo (questId);
			if (info == null) {
				return false;
			}
			Quest quest = FindById (questId);
			if (quest != null) {	// exist
				if (info.recycle == 0) {
					return false;
				}
                if (quest.dt < 1000000000) {
                    return false;
                }
				if (Timer.TimestampNow () - quest.dt < info.recycle - 1) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Looks only at in-progress quests; group 0 never matches.
		/// </summary>
		public bool  HasQuestInGroup(int groupId) {
			if (groupId == 0) {
				return false;
			}
			foreach (Quest quest in curQuests.Values) {
				if (quest.info.group == groupId) {
					return true;
				}
			}
			return false;
		}

		public void AcceptQuest(int questId) {
			AcceptQuest (questId, 0);
		}		

		public void AcceptQuest(int questId, int npc) {
			SetQuestState (questId, 0, npc);
		}
		public bool AbandonQuest(int questId) {
			bool removed = RemoveData (questId);
			curQuests.Remove (questId);
			return removed;
		}
		/// <summary>
		/// True only while in progress, so a finished quest counts as not held.
		/// </summary>
		public bool HasQuest(int questId) {
			int state = GetQuestState (questId);
			return state >= 0 && state < 1000000000;
		}
		/// <summary>
		/// Clears the quest by identifier.
		/// 用来初始化新手的quests
		/// </summary>
		/// <returns>The quest by identifier.</returns>
		/// <param name="questIdBegin">Quest identifier.</param>
		public int ClearQuestById(int questIdBegin, int questIdEnd) {
			// Both ends are inclusive; returns how many stored quests were removed.
			int count = 0;
			for (int i = questIdBegin; i <= questIdEnd; i++) {
				if (RemoveData (i)) {
					++count;
				}
				curQuests.Remove (i);
			}
			return count;
		}
		
        public int CurMainQuestId() {
            int mainQuestId = 0;
            // Takes the first in-progress main-story quest FindData reaches, or 0 if there is
            // none.
            FindData((Quest q) => {
                if (q.info != null && q.info.IsMainStory() && q.dt < 1000000000) {
                    mainQuestId = q.id;
                    return true;
                }
                return false;
            });
            return mainQuestId;
        }
        public List<Quest> GetCurQuests() {
            List<Quest> listQuest = new List<Quest>();
            DoEach((Quest q) => {
                if (q.dt < 1000000000) {
                    listQuest.Add(q);
                }
            });
            return listQuest;
        }

		public void DoEachCurQuest(TraversalFunc func) {
			// Iterates over a copy so func may add or remove in-progress quests, changing
			// curQuests, without breaking the loop.
			List<Quest> quests = new List<Quest> (curQuests.Values);
			foreach (Quest quest in quests) {
				func (quest);
			}
		}
		public int CountMonitorQuest() {
			int cnt = 0;
			DoEachCurQuest (
				(Quest q) => {
					if (q.propMgr.GetPropInt("Monitor") > 0) {
						cnt++;
					}
				}	
			);
			return cnt;
		}

		public List<int> GetAcceptableQuestsInGroup(int group) {
			List<int> acceptableIds = new List<int> ();
			if (QuestInfo.questsInGroup.ContainsKey (group)) {
				foreach (QuestInfo info in QuestInfo.questsInGroup[group]) {
					if (this.CanAccept (info.id)) {
						acceptableIds.Add (info.id);
					}
				}
			}
			return acceptableIds;
		}

		public int GetRandomAcceptableQuestInGroup(int group) {
			List<int> aceeptableIds = GetAcceptableQuestsInGroup (group);
			if (aceeptableIds.Count > 0) {
                // The index depends only on the owner uid, the value Timer.GetDay gives for UTC+8
                // time, and the list size, so repeated calls with the same inputs pick the same
                // quest.
                return aceeptableIds[(GetOwnerUID() + Timer.GetDay(DateTime.UtcNow.AddHours(8))) % aceeptableIds.Count];
			}
			return 0;
		}

		public int CountTodayQuestInGroup(int group) {
			int cnt = 0;
			DoEach (
				(Quest quest) => {
					// Counts quests in the group that are in progress or were finished at or after
					// Timer.TimestampToday.
					if (quest.info.group == group && (
							quest.dt < 1000000000 || 
							quest.dt >= Timer.TimestampToday()
						)
					) {
						++cnt;
					}
				}
			);
			return cnt;
		}
    }
}
