/*
 * Keeps named properties as strings in one dictionary. Typed setters turn values into text and all
 * go through SetProp(string, string), which stores the value and then fires afterSetProp, while
 * typed getters parse the text back. Integer lists are stored as '_'-joined text, and JSON values,
 * grid positions and map positions are stored as JSON text. ToJsonData and FromJsonData map the
 * whole bag to and from a JSON object, whereas FromJsonStr reads an array of prop/val pairs; none
 * of these loaders fires afterSetProp.
 */
using System;
using System.Collections.Generic;
using LitJson;
using SLua;

namespace DaldeDor{
/// <summary>
/// Receives the property name and the new string value after it has been stored.
/// </summary>
public delegate void DelegatePropChanged(string prop, string val);

[CustomLuaClass]
public class PropMgr:JsonableData{
    public Dictionary<string, string> properties = new Dictionary<string, string>();
    public DelegatePropChanged afterSetProp = null;

    public PropMgr(){}

    public bool ContainsKey(string propName){
        return properties.ContainsKey(propName);
    }

    public void SetProp(string propName, string newValue){
        properties[propName] = newValue;
        if(afterSetProp != null){
            afterSetProp(propName, newValue);
        }
    }

    public void SetPropNoCallAfterSet(string propName, string newValue){
        properties[propName] = newValue;
    }

    /// <summary>
    /// Returns null for a missing key, whereas GetPropStr returns an empty string.
    /// </summary>
    public string GetProp(string propName){
        if(properties.ContainsKey(propName)){
            return properties[propName];
        }
        return null;
    }

    public string GetPropStr(string propName){
        if(properties.ContainsKey(propName)){
            return properties[propName];
        }else{
            return string.Empty;
        }
    }

    public void SetPropInt(string propName, int val){
        SetProp(propName, val);
    }

    /// <summary>
    /// A missing key gives 0, and text that is not an integer makes Convert.ToInt32 throw.
    /// </summary>
    public int GetPropInt(string propName){
        if(properties.ContainsKey(propName)){
            return Convert.ToInt32(properties[propName]);
        }
        return 0;
    } 

    public double GetPropDouble(string propName){
        if(properties.ContainsKey(propName)){
            return Convert.ToDouble(properties[propName]);
        }
        return 0.0;
    }

    public int IncPropInt(string propName){
        return AddPropInt(propName, 1);
    }

    public int AddPropInt(string propName, int delta){
        // A missing key counts as 0, so AddPropInt("k", 3) on an empty bag stores "3" and fires
        // afterSetProp.
        int val = GetPropInt(propName);
        val += delta;
        SetProp(propName, val);
        return val;
    }

    //only set bigger value
    public int SetPropBigger(string propName, int val){
        // A missing key reads as 0, so a negative val is not stored for a new key; e.g. val -5
        // leaves the key absent and returns 0.
        int curVal = GetPropInt(propName);
        if(curVal < val){
            SetProp(propName, val);
            return val;
        }
        return curVal;
    }

    /// <summary>
    /// Returns false without writing when val is already listed; e.g. "3_7" plus 9 becomes "3_7_9",
    /// and an empty or missing value becomes "9".
    /// </summary>
    public bool AddArrayProp(string propName, int val){
        string str = GetProp(propName);
        if(string.IsNullOrEmpty(str)){
            SetProp(propName, val);
        }else{
            // RemoveEmptyEntries drops the empty piece that the leading '_' written by SetListProp
            // would produce.
            string[] vals = str.Split(new char[]{'_'}, System.StringSplitOptions.RemoveEmptyEntries);
            foreach(string s in vals){
                if(s == val.ToString()){
                    return false;
                }
            }
            str = str + "_" + val.ToString();
            SetProp(propName, str);
        }
        return true;
    }

    public List<int> GetArrayProp(string propName){
        List<int> ll = new List<int>();
        string str = GetProp(propName);
        if(!string.IsNullOrEmpty(str)){
            string[] vals = str.Split(new char[]{'_'}, System.StringSplitOptions.RemoveEmptyEntries);
            foreach(string s in vals){
                ll.Add(Convert.ToInt32(s));
            }            
        }
        return ll;
    }

    public bool ClearArrayProp(string propName){
        // Stores an empty string rather than removing the key, so HasProp stays true and
        // afterSetProp fires.
        SetProp(propName, string.Empty);
        return true;
    }

    public bool SetListProp(string propName, List<int> list){
        // Each element is prefixed with '_', so [1,2] becomes "_1_2", and an empty list stores an
        // empty string.
        string str = string.Empty;
        foreach(int v in list){
            str = str + "_" + v.ToString();
        }
        SetProp(propName, str);
        return true;
    }

    public int CountArrayProp(string propName){
        string str = GetProp(propName);
        if(!string.IsNullOrEmpty(str)){
            string[] vals = str.Split(new char[]{'_'}, System.StringSplitOptions.RemoveEmptyEntries);
            return vals.Length;
        }
        return 0;
    }

    public bool ArrayPropContains(string propName, int val){
        string str = GetProp(propName);
        if(string.IsNullOrEmpty(str)){
            return false;
        }
        string[] vals = str.Split(new char[]{'_'}, System.StringSplitOptions.RemoveEmptyEntries);
        foreach(string s in vals){
            if(s == val.ToString()){
                return true;
            }
        }
        return false;
    }

    public void SetProp(string propName, int val){
        SetProp(propName, val.ToString());
    }

    public long GetPropLong(string propName){
        if(properties.ContainsKey(propName)){
            return Convert.ToInt64(properties[propName]);
        }
        return 0;
    } 

    public void SetProp(string propName, long val){
        SetProp(propName, val.ToString());
    }

    public DateTime GetPropDateTime(string propName){
        if(properties.ContainsKey(propName)){
            // Parsing goes through Convert.ToDateTime, while the setter writes the fixed
            // "yyyy-MM-dd HH:mm:ss" form.
            return Convert.ToDateTime(properties[propName]);
        }
        return new DateTime(1970,1,1);
    }

    public void SetProp(string propName, DateTime dt){
        SetProp(propName, dt.ToString("yyyy-MM-dd HH:mm:ss"));
    }

    public void SetProp(string propName, JsonData json){
        SetProp(propName, json.ToJson());
    }

    /// <summary>
    /// Returns null both for a missing key and for text that fails to parse, and logs the parse
    /// failure to the console.
    /// </summary>
    public JsonData GetPropJson(string propName){
        if(properties.ContainsKey(propName)){
            try{
                return JsonMapper.ToObject(properties[propName]);
            }catch(Exception e){
                Console.WriteLine("{0}\n{1}", e.Message, e.StackTrace);
                Console.WriteLine("{0} is not valid jsondata. {1}", propName, properties[propName]);
                return null;
            }
        }
        return null;
    }

    public int GetPropJsonInt(string propName, string jsonKey){
        JsonData j = GetPropJson(propName);
        // The property must hold a JSON object whose jsonKey value matches the cast type.
        return (int)j[jsonKey];
    }

    public string GetPropJsonStr(string propName, string jsonKey){
        JsonData j = GetPropJson(propName);
        return (string)j[jsonKey];
    }

    public void SetProp(string propName, object obj){
        SetProp(propName, obj.ToString());
    }

    // json格式的propmgr创建
    public void FromJsonStr(string jsonStr){
        if(string.IsNullOrEmpty(jsonStr))return;
        JsonData jd = JsonMapper.ToObject(jsonStr);
        FromJsonArray(jd);
    }
    public void FromJsonArray(JsonData jsonData){
        for(int i=0;i<jsonData.Count;i++){
            // Each element must be an object with string fields "prop" and "val".
            properties[(string)jsonData[i]["prop"]]=(string)jsonData[i]["val"];
        }  
    }

    public void SetProp(string propName, GridPos pos){
        SetProp(propName, pos.ToJsonData());
    }

    public void SetProp(string propName, int x, int y){
        GridPos pos = new GridPos(x, y);
        SetProp(propName, pos);
    }

    public GridPos GetPropPos(string propName){
        GridPos pos = new GridPos();
        pos.FromJsonData(GetPropJson(propName));
        return pos;
    }

    public void SetProp(string propName, EntityPosData pos){
        // The stored form always has mapInstanceId 0.
        EntityPosData v = pos.Clone();
        v.mapInstanceId = 0;
        SetProp(propName, v.ToJsonData());
    }

    public void SetProp(string propName, int mapId, int x, int y){
        SetPropMapPos(propName, mapId, x, y);
    }

    public void SetPropMapPos(string propName, int mapId, int x, int y){
        // mapInstanceId is left at its default here.
        EntityPosData pos = new EntityPosData();
        pos.mapId = mapId;
        pos.grid.x = x;
        pos.grid.y = y;
        SetProp(propName, pos.ToJsonData());
    }

    /// <summary>
    /// Returns null when the key is missing or its text is not valid JSON.
    /// </summary>
    public EntityPosData GetPropMapPos(string propName){
        JsonData json = GetPropJson(propName);
        if(json != null){
            EntityPosData pos = new EntityPosData();
            pos.FromJsonData(json);
            return pos;
        }
        return null;
    }

    public JsonData ToJsonData(){
        JsonData json = new JsonData();
        json.SetJsonType(JsonType.Object);
        foreach(KeyValuePair<string,string> kvp in properties){
            json[kvp.Key] = kvp.Value;
        }
        return json;
    }

    public void FromJsonData(JsonData json){
        // Merges into the existing bag, and every value must be a JSON string for the cast.
        foreach(string key in json.Keys){
            properties[key] = (string)json[key];
        }
    }
            
    public bool HasProp(string propName){
        return properties.ContainsKey(propName);
    }

    public void RemoveProp(string propName){
        properties.Remove(propName);
    }
}

}
