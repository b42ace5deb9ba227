/*
 * Tracks private chat with one other role per record: a read time rt, a delete time dt, and the
 * message history. WhisperMgr keys these records by the other role's id. Unread status compares
 * the last message time against both rt and dt, and the sorted list puts unread conversations
 * first, then the most recent. History arrives as raw JSON in whisperHis and is turned into
 * ProtocolChat objects once, on first request.
 */
using System;
using LitJson;
using System.Collections.Generic;
using MMONetworkFrame;

/**
 *	私信数据
 */
namespace DaldeDor
{
	public class WhisperData : RoleObjData
	{
		public int rt;		// 阅读时间

		private List<ProtocolChat> chatHis;
		public List<JsonData> whisperHis = new List<JsonData>();

		public override string GetTableName()
		{
			return "whisper";
		}

		// 从Json中获取数据
		public override void FromJsonData(JsonData jData)
		{
			base.FromJsonData(jData);
			this.rt = (int)jData["rt"];
		}

		public override JsonData ToJsonData()
		{
			JsonData jData = base.ToJsonData ();
			jData ["rt"] = this.rt;
			return jData;
		}

		public override string GetSqlUpdate()
		{
			return base.GetSqlUpdate() + string.Format(",rt={0}", this.rt);
		}

		/// <summary>
		/// The list is built once from whisperHis. Later changes to whisperHis are not seen, and
		/// new messages from OnChat go only into this list.
		/// </summary>
		public List<ProtocolChat> GetChatHistory()
		{
			if( chatHis == null )
			{
				chatHis = new List<ProtocolChat>();
				foreach (JsonData chatData in whisperHis)
				{
					ProtocolChat chat = new ProtocolChat();
					chat.FromJsonData( chatData );
					chatHis.Add( chat );
				}
			}
			return chatHis;
		}

		/// <summary>
		/// Wraps whisperHis, not the parsed list, in an object under the key his.
		/// </summary>
		public JsonData HistoryToJsonData()
		{
			JsonData jData = new JsonData();
			
			JsonData jArray = new JsonData();
			jArray.SetJsonType( JsonType.Array );
			foreach( JsonData chatData in whisperHis )
			{
				jArray.Add( chatData );
			}
			jData["his"] = jArray;
			return jData;
		}

		/// <summary>
		/// Converts the last message's time to a Unix timestamp through ToTimestamp. As a side
		/// effect it can raise rt, so a conversation ending with the owner's own message never
		/// counts as unread.
		/// </summary>
		public int GetLastChatTime()
		{
			GetChatHistory();
			if( chatHis.Count > 0 )
			{
				int ts = Timer.ToTimestamp( chatHis[chatHis.Count-1].dt );
				if (chatHis[chatHis.Count - 1].sender.serial == uid && rt < ts) //我发送的消息强制设置已读时间
					rt = ts;
				return ts;
			}
			return 0;
		}

		public string GetLastChatContent()
		{
			GetChatHistory();
			if( chatHis.Count > 0 )
				return chatHis[chatHis.Count-1].content;
			return string.Empty;
		}

		public int GetDelTime()
		{
			return this.dt;
		}

		public int GetReadTime()
		{
			return this.rt;
		}

		public bool HasNewChat()
		{
			int lastChatTime = this.GetLastChatTime();
			// A conversation is unread only when the last message is newer than both the read time
			// and the delete time. After DelWhisper, older messages stop counting.
			return this.rt < lastChatTime && this.dt < lastChatTime;
		}

		public int Compare( WhisperData right )
		{
			if( this.HasNewChat() && !right.HasNewChat() )
				return -1;
			else if( !this.HasNewChat() && right.HasNewChat() )
				return 1;
			// A negative result sorts this record first: unread before read, then the later last
			// message first. E.g. this at 100 and right at 200 gives 100, which puts right ahead.
			return right.GetLastChatTime() - this.GetLastChatTime();
		}
	}
	
	public class WhisperMgr : RoleObjDataMgr<WhisperData>
	{
		public WhisperData GetWhisperData( int targetRoleId )
		{
			// On first contact, creates and registers an empty record owned by the manager's
			// owner, with id set to the other role.
			WhisperData whisper = this.FindById(targetRoleId);
			if( whisper == null )
			{
				whisper = new WhisperData();
				whisper.uid = this.GetOwner().GetUID();
				whisper.id = targetRoleId;
				this.AddData(whisper);
			}
			return whisper;
		}

		public WhisperData OnChat( ProtocolChat chat )
		{
			// The other party is the receiver, unless the owner is the receiver, in which case it
			// is the sender. chat.receiver must be set, as it is for whispers.
			int serial2Find = chat.receiver.serial;
			if (serial2Find == this.GetOwner().GetUID())
				serial2Find = chat.sender.serial;
			WhisperData whisper = GetWhisperData( serial2Find );
			whisper.GetChatHistory().Add( chat );
			return whisper;
		}

		public List<WhisperData> GetSortedList()
		{
			List<WhisperData> lstWhispers = new List<WhisperData>(this.table.Values);
			lstWhispers.Sort((WhisperData left, WhisperData right)=>
           	{
				return left.Compare(right);
			});
			return lstWhispers;
		}

		public void DelWhisper( int roleId )
		{
			WhisperData whisperData = this.FindById(roleId);
			if( whisperData != null )
			{
				// Deleting only stamps dt with the current time and saves; the record and its
				// history stay.
				whisperData.dt = Timer.TimestampNow();
				this.UpdateData(whisperData);
			}
		}

		public void ReadWhisper( int roleId, int ts )
		{
			WhisperData whisperData = this.FindById(roleId);
			if( whisperData != null )
			{
				whisperData.rt = ts;
				this.UpdateData(whisperData);
			}
		}

		public bool HasNewChat()
		{
			foreach( WhisperData data in this.table.Values )
			{
				if( data.HasNewChat() )
					return true;
			}
			return false;
		}
		
		public int FilterByBlacklist( RoleObjDataMgr<BlackList> blacklist )
		{
			int delNum = 0;
			// Iterates over a copy so RemoveData can change the table during the loop.
			List<WhisperData> lstWhispers = new List<WhisperData>(this.table.Values);
			foreach( WhisperData whispers in lstWhispers )
			{
				BlackList findBlack = blacklist.FindById( whispers.id );
				if( findBlack != null )
				{
					this.RemoveData( whispers.id );
					delNum++;
				}
			}
			return delNum;
		}
	}
}
