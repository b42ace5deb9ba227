/*
 * Describes a conversation as JSON. NpcTalkData holds the spoken lines (TalkSection), the offered
 * choices (TalkOption) and a callback string, and TalkResponse carries back a selected option with
 * its parameters. Each class converts to and from LitJson objects under short keys, and both
 * directions use the same keys so that data survives a round trip. A talk is built with chained
 * AddSection/AddOption calls, can be shuffled, and is then sent with ToJsonData; FromJsonData
 * reads the same shape back.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using LitJson;

namespace DaldeDor
{
    public class TalkSection : JsonableData
    {
        public int speaker;
        public int target;
        public string content;

        /// <summary>
        /// Reads s, t and c with no presence check, matching exactly the three keys ToJsonData
        /// writes.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            speaker = (int)json["s"];
            target = (int)json["t"];
            content = (string)json["c"];
        }

        public JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json["s"] = speaker;
            json["t"] = target;
            json["c"] = content;
            return json;
        }
    }

    public class TalkOption : JsonableData
    {
        public int opt_id = 0;
        public string label = string.Empty;
        public string icon = string.Empty;
        public string ex = string.Empty;

        /// <summary>
        /// All four keys are read unconditionally, so the object must carry id, lab, icon and ex;
        /// ToJsonData always writes them.
        /// </summary>
        public void FromJsonData(JsonData jsonData)
        {
            opt_id = (int)jsonData["id"];
            label = (string)jsonData["lab"];
            icon = (string)jsonData["icon"];
            ex = (string)jsonData["ex"];
        }
        public JsonData ToJsonData()
        {
            JsonData json = new JsonData();

            json["id"] = opt_id;
            json["lab"] = label;
            json["icon"] = icon;
            json["ex"] = ex;

            return json;
        }

        /// <summary>
        /// Factory used by NpcTalkData.AddOption; it sets every field, so none of the field
        /// defaults survive.
        /// </summary>
        public static TalkOption MakeOption(int id, string label, string icon, string ex)
        {
            TalkOption opt = new TalkOption();
            opt.label = label;
            opt.icon = icon;
            opt.opt_id = id;
            opt.ex = ex;
            return opt;
        }
    }

    public class NpcTalkData : JsonableData
    {
        public int talk_id;
        /// <summary>
        /// Optional on read: it stays 0 when the JSON has no npc key, although ToJsonData always
        /// writes it.
        /// </summary>
        public int npcSerial = 0;
        public string attach = string.Empty;
        public int auto_seconds;
        public List<TalkOption> options = new List<TalkOption>();
        public List<TalkSection> sections = new List<TalkSection>();
        public string callbackParam = string.Empty;

        /// <summary>
        /// Entries read here are appended after any options and sections already present. Apart
        /// from npc, every key is read directly.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            talk_id = (int)json["t"];
            if (json.Keys.Contains("npc")) { npcSerial = (int)json["npc"]; }
            attach = (string)json["a"];
            auto_seconds = (int)json["as"];
            int count = (int)json["o"].Count;
            for(int i = 0; i < count; i ++)
            {
                TalkOption opt = new TalkOption();
                opt.FromJsonData(json["o"][i]);
                options.Add(opt);
            }
            for(int i = 0; i < json["s"].Count; ++ i)
            {
              TalkSection sec = new TalkSection();
                sec.FromJsonData(json["s"][i]);
                sections.Add(sec);
            }
            callbackParam = (string)json["cb"];
        }

        public JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json["t"] = talk_id;
            json["npc"] = npcSerial;
            json["a"] = attach;
            json["as"] = auto_seconds;
            // The Array type is set explicitly so that an empty option list still becomes an empty
            // array, which FromJsonData can take a Count of.
            json["o"] = new JsonData();
            json["o"].SetJsonType(JsonType.Array);
            if(null != options)
            {
                foreach(TalkOption opt in options)
                {
                    json["o"].Add(opt.ToJsonData());
                }
            }
            json["s"] = new JsonData();
            json["s"].SetJsonType(JsonType.Array);

            foreach (TalkSection sec in sections)
            {
                json["s"].Add(sec.ToJsonData());
            }
            json["cb"] = callbackParam;

            return json;
        }

        /// <summary>
        /// Repeats the speaker and target of the last section. Requires at least one section,
        /// because on an empty list sections[sections.Count - 1] throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void Continue(string talkContent)
        {
            TalkSection lastSec = sections[sections.Count - 1];
            AddSection(lastSec.speaker, talkContent,lastSec.target);
        }

        /// <summary>
        /// The target defaults to 0.
        /// </summary>
        public void AddSection(int speaker, string talkContent)
        {
            AddSection(speaker, talkContent, 0);
        }

        public void AddSection(int speaker, string talkContent,int target)
        {
            TalkSection sec = new TalkSection();
            sec.speaker = speaker;
            sec.target = target;
            sec.content = talkContent;
            sections.Add(sec);
        }

        /// <summary>
        /// Uses the current option count as the id, so calls on an empty list give ids 0, 1, 2 in
        /// turn. Returns this for chaining.
        /// </summary>
        public NpcTalkData AddOption(string opt)
        {
            return AddOption(options.Count, opt,string.Empty,string.Empty);
        }

        /// <summary>
        /// Each label gets its id from AddOption(string): AddOptions("Yes", "No") on a talk that
        /// already has two options gives ids 2 and 3.
        /// </summary>
        public NpcTalkData AddOptions(params string[] opts)
        {
            for(int i = 0; i < opts.Length; ++ i)
            {
                AddOption(opts[i]);
            }
            return this;
        }

        public NpcTalkData AddOption(int id, string label, string icon, string ex)
        {
            options.Add( TalkOption.MakeOption(id, label, icon, ex));
            return this;
        }

        public NpcTalkData AddOption(int id, string label)
        {
            return AddOption(id, label,string.Empty,string.Empty);
        }

        /// <summary>
        /// Shuffles by rebuilding. Each option in turn is inserted into a new list at a random
        /// index whose bound is the new list's length plus one, and then the new list replaces
        /// options. Ids stay with their options, so nothing is renumbered.
        /// </summary>
        public void RandomShuffleOptions()
        {
            List<TalkOption> newOptions = new List<TalkOption>();
            for(int i = 0; i < options.Count; ++ i)
            {
                newOptions.Insert(MyRandom.Rand(newOptions.Count+ 1), options[i]);
            }
            options = newOptions;
        }
    }

    public class TalkResponse : JsonableData
    {
        public int obj_id;
        public int npc_id;
        public int talk_id;
        public int sel_opt;
        public string talk_param = string.Empty;
        public string opt_param = string.Empty;
        public bool valid = false;

        /// <summary>
        /// A missing oid leaves obj_id unchanged, while npc, t, s, tp and op are required. valid is
        /// neither read nor written by either conversion.
        /// </summary>
        public void FromJsonData(JsonData jdata)
        {
            if(jdata.Keys.Contains("oid"))
            {
                obj_id = (int)jdata["oid"];
            }
            npc_id = (int)jdata["npc"];
            talk_id = (int)jdata["t"];
            sel_opt = (int)jdata["s"];
            talk_param = (string)jdata["tp"];
            opt_param = (string)jdata["op"];
        }

        public JsonData ToJsonData()
        {
            JsonData jdata = new JsonData();

            jdata["oid"] = obj_id;
            jdata["npc"] = npc_id;
            jdata["t"] = talk_id;
            jdata["s"] = sel_opt;
            jdata["tp"] = talk_param;
            jdata["op"] = opt_param;

            return jdata;
        }

    }
}
