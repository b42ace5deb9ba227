/*
 * Carries one chat message and maps it to and from the short JSON keys ch, sender, receiver, c,
 * dt, url and qp. The receiver is read and written only on the whisper channel.
 */
using System;
using LitJson;

namespace DaldeDor
{
	// Sent as "ch". Chosen values; World 0 and Local 1 match DlgChat's tab indexes.
	public enum EChannel
	{
		World = 0,
		Local = 1,
		Whisper = 2,
		GM = 3,
	}

	public class ProtocolChat : JsonableData
	{
		public EChannel channel;	// 不会有系统频道，系统消息也是从现有频道发出来的
		public EntityIdData sender;		// 发送者
		public EntityIdData receiver;		// 如果是私聊时的对方  
		public DateTime dt;		// 时间
		public int bubble;		// 泡泡
		public string content;		// 内容
		public JsonData attachments;	// 附件

		public ProtocolChat()
		{
		}
		
		public void FromJsonData(JsonData jsonData) 
		{
			this.channel = (EChannel)(int)jsonData["ch"];
			// sender is required. receiver is read only for whispers, so it stays null on other
			// channels.
			this.sender = new EntityIdData();
			this.sender.FromJsonData( jsonData["sender"] );
			if( this.channel == EChannel.Whisper )
				this.receiver = GetReceiver( jsonData );
			this.content = (string)jsonData["c"];
			// dt travels as DateTime ticks, a long, and comes back with DateTimeKind Unspecified.
			this.dt = new DateTime( (long)jsonData["dt"] );
			if (jsonData.Keys.Contains("url"))
				this.attachments = jsonData["url"];
			// url and qp are optional on read. bubble stays 0 when qp is absent, although
			// ToJsonData always writes qp.
			if (jsonData.Keys.Contains("qp"))
				this.bubble = (int)jsonData["qp"];
		}

		public static EntityIdData GetReceiver( JsonData jsonData )
		{
			EntityIdData receiver = new EntityIdData();
			receiver.FromJsonData(jsonData["receiver"]);
			return receiver;
		}
		

		public JsonData ToJsonData() 
		{		
			JsonData jsonData = new JsonData();

			jsonData["ch"] = (int)channel;
			jsonData["sender"] = this.sender.ToJsonData();
			// A whisper needs receiver set before it is serialized.
			if( this.channel == EChannel.Whisper )
				jsonData["receiver"] = this.receiver.ToJsonData();
			jsonData["dt"] = dt.Ticks;
			jsonData["c"] = content;
			if (attachments != null)
				jsonData["url"] = this.attachments;
			jsonData["qp"] = this.bubble;

			return jsonData;
		}

		public bool ChannelIsLocal()
		{
			return (channel == EChannel.Local);
		}

		public bool ChannelIsWorld()
		{
			return (channel == EChannel.World);
		}

		public bool ChannelIsWhisper()
		{
			return (channel == EChannel.Whisper);
		}
	}
}
