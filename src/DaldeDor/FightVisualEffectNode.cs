/*
 * Builds the timeline of visual effects played for a fight. FightVisualEffectNode is one timed
 * effect: a type, a start time ms, where, a duration and an optional JSON object of named
 * parameters, filled through chainable AddParam and AddArray calls. FVENodeMgr groups nodes into
 * segments. AddNode shifts each node's start by the durations and delays gathered so far in the
 * current segment, and a node lasting over 99000 ends the segment. Both types serialize to JSON,
 * the manager as an array of segments that are each an array of nodes.
 */
using System;
using LitJson;
using SLua;
using DaldeDor;
using System.Collections.Generic;
using System.Linq;

namespace DaldeDor
{

    [CustomLuaClass]
    public class FightVisualEffectNode : JsonableData
    {
        public FightVisualEffectNode()
        {
        }

        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData["nt"] = this.nodeType;
            jData["ms"] = this.ms;
            jData["w"] = this.where;
            jData["d"] = duration;
            // j is written only once a parameter exists. FromJsonData leaves jsonParam null when j
            // is absent.
            if (jsonParam != null)
            {
                jData["j"] = this.jsonParam;
            }
            return jData;
        }

        public void FromJsonData(JsonData jsonData)
        {
            this.nodeType = (string)jsonData["nt"];
            this.ms = (int)jsonData["ms"];
            where = (int)jsonData["w"];
            duration = (int)jsonData["d"];

            if (jsonData.Keys.Contains("j"))
            {
                jsonParam = jsonData["j"];
            }
        }

        /// <summary>
        /// Each AddParam creates the parameter object on first use, overwrites any value already
        /// under pName, and returns this for chaining.
        /// </summary>
        public FightVisualEffectNode AddParam(string pName, JsonData json)
        {
            if (jsonParam == null)
            {
                jsonParam = new JsonData();
            }
            jsonParam[pName] = json;
            return this;
        }

        public FightVisualEffectNode AddParam(string pName, string pData)
        {
            if (jsonParam == null)
            {
                jsonParam = new JsonData();
            }
            jsonParam[pName] = pData;
            return this;
        }

        public FightVisualEffectNode AddParam(string pName, int pData)
        {
            if (jsonParam == null)
            {
                jsonParam = new JsonData();
            }
            jsonParam[pName] = pData;
            return this;
        }

        /// <summary>
        /// Expects jsonParam to exist. A missing name gives an empty string here and 0 in
        /// GetIntParam.
        /// </summary>
        public string GetStrParam(string pName)
        {
            if (jsonParam.Keys.Contains(pName))
                return (string)jsonParam[pName];

            return string.Empty;
        }

        public int GetIntParam(string pName)
        {
            if (jsonParam.Keys.Contains(pName))
                return (int)jsonParam[pName];

            return 0;
        }

        /// <summary>
        /// Appends to the array under pName, creating it on first use. A null pData still creates
        /// the array but adds no element.
        /// </summary>
        public FightVisualEffectNode AddArray(string pName, string pData)
        {
            JsonData jArray = null;
            if (jsonParam == null)
            {
                jsonParam = new JsonData();
            }
            if (jsonParam.Keys.Contains(pName))
            {
                jArray = jsonParam[pName];
            }
            else
            {
                jArray = new JsonData();
                jArray.SetJsonType(JsonType.Array);
                jsonParam[pName] = jArray;
            }
            if (pData != null)
            {
                jArray.Add(pData);
            }
            return this;
        }

        public FightVisualEffectNode AddArray(string pName, int pData)
        {
            JsonData jArray = null;

            if (jsonParam == null)
            {
                jsonParam = new JsonData();
            }
            if (jsonParam.Keys.Contains(pName))
            {
                jArray = jsonParam[pName];
            }
            else
            {
                jArray = new JsonData();
                jArray.SetJsonType(JsonType.Array);
                jsonParam[pName] = jArray;
            }
            jArray.Add(pData);
            return this;
        }

        /// <summary>
        /// Returns 0 when there are no parameters, when the name is missing, or when its value is
        /// not an array.
        /// </summary>
        public int GetArraySize(string pName)
        {
            if (jsonParam == null)
                return 0;

            if (jsonParam.Keys.Contains(pName) && jsonParam[pName].IsArray)
                return jsonParam[pName].Count;

            return 0;
        }

        public string nodeType;
        public int ms;
        public int where;
        public int duration;
        public JsonData jsonParam;
    }

    public class FVENodeMgr : JsonableData
    {
        public FVENodeMgr()
        {
        }

        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData.SetJsonType(JsonType.Array);

            for (int i = 0; i < nodes.Count; i++)
            {
                JsonData segData = new JsonData();
                segData.SetJsonType(JsonType.Array);
                foreach (FightVisualEffectNode n in nodes[i])
                {
                    segData.Add(n.ToJsonData());
                }
                jData.Add(segData);
            }

            return jData;
        }

        /// <summary>
        /// Appends segments without setting lastNode, so the next AddNode starts a new segment.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            for (int i = 0; i < json.Count; i++)
            {
                List<FightVisualEffectNode> seg = new List<FightVisualEffectNode>();

                JsonData jSeg = json[i];
                for (int j = 0; j < jSeg.Count; j++)
                {
                    FightVisualEffectNode node = new FightVisualEffectNode();
                    node.FromJsonData(jSeg[j]);
                    seg.Add(node);
                }

                nodes.Add(seg);
            }
        }

        /// <summary>
        /// Opens a new segment when none is open, then offsets node.ms by the delay gathered in
        /// that segment. A duration over 99000 closes the segment and resets the delay; any other
        /// duration is added to the delay. Example: AddNode(ms 0, d 500) keeps ms 0, AddDelay(200)
        /// raises the delay to 700, and AddNode(ms 100, d 300) then gets ms 800 and leaves a delay
        /// of 1000.
        /// </summary>
        public FightVisualEffectNode AddNode(FightVisualEffectNode node)
        {
            if (lastNode == null)
            {
                nodes.Add(new List<FightVisualEffectNode>());
            }

            node.ms = nextNodeDelay + node.ms;
            nodes[nodes.Count - 1].Add(node);

            if (node.duration > 99000) {
                lastNode = null;
                nextNodeDelay = 0;
            } else {
                lastNode = node;
                nextNodeDelay += node.duration;
            }

            return node;
        }

        /// <summary>
        /// Pushes back the start of the next node. With no segment open, the delay carries into the
        /// segment the next AddNode opens.
        /// </summary>
        public void AddDelay(int ms)
        {
            nextNodeDelay += ms;
        }

        public void Clear()
        {
            nextNodeDelay = 0;
            nodes.Clear();
            lastNode = null;
        }

        /// <summary>
        /// Counts segments, not nodes.
        /// </summary>
        public int Count
        {
            get
            {
                return nodes.Count;
            }
        }

        /// <summary>
        /// Expects at least one segment holding a node; unlike LastNode, it does not check for
        /// empty.
        /// </summary>
        public FightVisualEffectNode FirstNode
        {
            get
            {
                return nodes[0][0];
            }
        }

        public FightVisualEffectNode LastNode
        {
            get
            {
                if (nodes.Count > 0 && nodes[nodes.Count - 1].Count > 0)
                {
                    return nodes[nodes.Count - 1][nodes[nodes.Count - 1].Count - 1];
                }
                return null;
            }
        }

        public string LastNodeType
        {
            get
            {
                FightVisualEffectNode node = LastNode;
                if (node != null)
                {
                    return node.nodeType;
                }
                return string.Empty;
            }
        }

        public List<List<FightVisualEffectNode>> nodes = new List<List<FightVisualEffectNode>>();

        private FightVisualEffectNode lastNode;
        private int nextNodeDelay;
    }
}
