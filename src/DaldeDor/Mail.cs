/*
 * Models a player's mail with item and pet attachments, plus a manager for a player's mail set.
 * Attachments live in two lists while being built or read. PackAttachment serialises them into the
 * attachment string, and UnpackAttachment rebuilds them from it. Only that string, not the lists,
 * goes into JSON and the SQL statements, so pack before saving and unpack after loading. MailMgr
 * checks for unread mail and removes mail older than seven days, the same window RemainTime counts
 * down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

namespace DaldeDor
{
	// Values of Mail.state: new mail is 0; received (attachments taken) is chosen as the next value.
	public static class MailState
	{
		public const int received = 1;
	}

	public class Mail : GuidObjData
	{

        public string title;
        public string content = string.Empty;
        public string attachment = string.Empty;
        public int state;
        public List<ItemData> attachItems;
        public List<PetData> attachPets;

		public Mail()
        {
        }
        /// <summary>
        /// Only the in-memory lists are checked, so a mail loaded from JSON reports no attachment
        /// until UnpackAttachment has run.
        /// </summary>
        public bool HasAttachment()
        {
            return (attachItems != null && attachItems.Count > 0) || (attachPets != null && attachPets.Count > 0);
        }
        public TimeSpan RemainTime()
        {
            // Expiry is dt plus 604800 seconds (seven days). The current UTC time is shifted eight
            // hours ahead before subtracting, and the span goes negative once the mail has
            // expired.
            DateTime destTime = Timer.ToDateTime(dt + 7 * 24 * 3600);
            TimeSpan span = destTime - DateTime.UtcNow.AddHours(8);
            return span;
        }

        public override void FromJsonData( JsonData json )
        {
            base.FromJsonData(json);
            // Reads the same four keys ToJsonData writes, so a mail round-trips through JSON with
            // its attachment still in packed form.
            title = (string)json["title"];
            content = (string)json["content"];
            attachment = (string)json["attachment"];
            state = (int)json["state"];
        }

        public override JsonData ToJsonData()
        {
            JsonData jData = base.ToJsonData();
            jData["title"] = title;
            jData["content"] = content;
            jData["attachment"] = attachment;
            jData["state"] = state;
            return jData;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped. In the other order the backslash
        /// added before a quote would itself be doubled and the quote left bare: a'b becomes a\'b.
        /// A null input stays null, which string.Format renders as empty.
        /// </summary>
        private static string SqlEscape(string s)
        {
            if (s == null)
            {
                return null;
            }
            return s.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        public override string GetSqlInsert()
        {
            // Single quotes in title and content are first turned into double quotes, so neither
            // may be null. state is not written on insert.
            return string.Format("insert into mail set guid='{0}',uid={1},title='{2}',content='{3}',attachment='{4}',dt={5}",
                SqlEscape(guid), uid, SqlEscape(title.Replace("'", "\"")), SqlEscape(content.Replace("'", "\"")), SqlEscape(attachment), dt);
        }
        public override string GetSqlUpdate()
        {
            // Only the attachment and state columns change, and the row is matched by guid.
            return string.Format("update mail set attachment='{0}',state={1} where guid='{2}'", SqlEscape(attachment), state, SqlEscape(guid));
        }

        public void AddAttachment(int itemId, int cnt)
        {
            // The list is created even when the count is rejected. Counts of zero or less, and
            // items failing ValidTest, are dropped silently.
            if (attachItems == null)
            {
                attachItems = new List<ItemData>();
            }
            if (cnt <= 0)
            {
                return;
            }
            ItemData item = new ItemData();
            item.id = itemId;
            item.cnt = cnt;
            if (item.ValidTest())
            {
                attachItems.Add(item);
            }
        }

        public void AddAttachment(PetData pet)
        {
            // pet must be non-null, since ValidTest is called on it directly.
            if (attachPets == null)
            {
                attachPets = new List<PetData>();
            }
            if (pet.ValidTest())
            {
                attachPets.Add(pet);
            }
        }

        /// <summary>
        /// Produces {"items":[...],"pets":[...]}. Both arrays are typed explicitly so they
        /// serialise as arrays even when empty, and a null list gives an empty array.
        /// </summary>
        public void PackAttachment()
        {
            JsonData jItemArr = new JsonData();
            jItemArr.SetJsonType(JsonType.Array);
            if(attachItems != null)
            {
                foreach(ItemData item in attachItems)
                {
                    jItemArr.Add(item.ToJsonData());
                }
            }
            JsonData jPetArr = new JsonData();
            jPetArr.SetJsonType(JsonType.Array);
            if (attachPets != null)
            {
                foreach (PetData pet in attachPets)
                {
                    jPetArr.Add(pet.ToJsonData());
                }
            }
            JsonData jRoot = new JsonData();
            jRoot["items"] = jItemArr;
            jRoot["pets"] = jPetArr;
            attachment = jRoot.ToJson();
        }
        /// <summary>
        /// An empty string returns false and leaves the lists untouched. Otherwise both lists are
        /// replaced, and the text must contain both the items and pets keys.
        /// </summary>
        public bool UnpackAttachment()
        {
            if (string.IsNullOrEmpty(attachment))
            {
                return false;
            }
            attachItems = new List<ItemData>();
            attachPets = new List<PetData>();
            JsonData jRoot = JsonMapper.ToObject(attachment);
            JsonData jItems = jRoot["items"];
            for (int i = 0; i < jItems.Count; i++)
            {
                ItemData item = new ItemData();
                item.FromJsonData(jItems[i]);
                attachItems.Add(item);
            }
            JsonData jPets = jRoot["pets"];
            for (int i = 0; i < jPets.Count; i++)
            {
                PetData pet = new PetData();
                pet.FromJsonData(jPets[i]);
                attachPets.Add(pet);
            }
            return true;
        }

        /// <summary>
        /// state keeps its default 0, so the mail counts as new, and the attachment starts empty
        /// until PackAttachment runs.
        /// </summary>
        public static Mail MakeMail(int uid, string title, string content)
        {
            Mail mail = new Mail();
            mail.guid = Guid.NewGuid().ToString();
            mail.uid = uid;
            mail.title = title;
            mail.content = content;
            mail.dt = Timer.TimestampNow();
            mail.attachment = string.Empty;
            return mail;
        }
    }

    public class MailMgr : GuidObjDataMgr<Mail>
    {
        public DateTime dtLoad;

        /// <summary>
        /// True when any mail still has state 0, meaning it has not been marked with
        /// MailState.received or any other value.
        /// </summary>
        public bool HasNewMail()
        {
            Mail mail = FindData(delegate(Mail m)
                {
                    if (m.state == 0){
                        return true;
                    }
                    return false;
                });
            return mail != null;
        }

        /// <summary>
        /// Guids are collected first and removed only after DoEach returns, so nothing is removed
        /// while the traversal is running. Mail whose dt is more than 604800 seconds in the past is
        /// removed, and the count removed is returned.
        /// </summary>
        public int ClearExpireMails(){
            List<string> listToDel = new List<string>();
            DoEach(delegate(Mail mail)
            {
                if(mail.dt < Timer.TimestampNow() - 7 * 24 * 3600)
                {
                    listToDel.Add(mail.guid);
                }
            });
            foreach(string guid in listToDel)
            {
                RemoveData(guid);
            }
            return listToDel.Count;
        }
	}
}
