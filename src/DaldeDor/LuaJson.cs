/*
 * Offers static helpers that wrap LitJson: parsing text, reading typed values by key, building
 * objects and arrays, and turning JSON into EntityIdData or PetData. Readers return null or 0
 * rather than throwing when a key is missing or has the wrong type. Parse and pet conversion catch
 * exceptions, write them to the console and return null.
 */
using LitJson;
using UnityEngine;
using System;
using SLua;

namespace DaldeDor{
    public class LuaJson
    {
        
	    /// <summary>
	    /// Malformed text is logged with its input and stack trace and yields null instead of an
	    /// exception, so callers must check for null.
	    /// </summary>
	    public static JsonData ToJsonData(string jsonStr)
	    {
		    try
		    {
			    return JsonMapper.ToObject(jsonStr);
		    }catch(Exception e){
			    Console.WriteLine(
				    "ToJsonData Exception:{0}\n{1}\n{2}", jsonStr, e.Message, e.StackTrace 
			    );
		    }
		    return null;	
	    }

	    public static bool HasKey( JsonData json, string key )
	    {
		    return json.Keys.Contains( key );
	    }
	
	    public static string GetString( JsonData json, string key )
	    {
		    if( json.Keys.Contains(key) && json[key] != null && json[key].IsString )
			    return (string)json[key];
		    return null;		
	    }

	    /// <summary>
	    /// Returns 0 both when the key is missing and when it holds a non-integer, so a stored 0
	    /// can only be told apart with HasKey.
	    /// </summary>
	    public static int GetInt( JsonData json, string key )
	    {
		    if( json.Keys.Contains(key) && json[key] != null && json[key].IsInt )
			    return (int)json[key];
		    return 0;
	    }
	
	    public static JsonData GetJsonData( JsonData json, string key )
	    {
		    if( json.Keys.Contains(key) ){
                return json[key];
            }
		    return null;
	    }
	

	    public static JsonData MakeJsonData()
	    {
		    return new JsonData();
	    }

	    /// <summary>
	    /// The type is set at once so the value is an array even before any item is added.
	    /// </summary>
	    public static JsonData MakeJsonArray()
	    {
		    JsonData jArr = new JsonData();
		    jArr.SetJsonType(JsonType.Array);
		    return jArr;
	    }
	
	    public static void AddToArray( JsonData json, JsonData item )
	    {
		    json.Add( item );
	    }
	
	    public static void AddToArray( JsonData json, string val )
	    {
		    json.Add( val );
	    }
	
	    public static void AddToArray( JsonData json, int val )
	    {
		    json.Add( val );
	    }
	
	    public static void SetArrayItem( JsonData json, int idx, string val )
	    {
		    json[idx] = val;
	    }
	
	    public static void SetArrayItem( JsonData json, int idx, int val )
	    {
		    json[idx] = val;
	    }
	
	    /// <summary>
	    /// These overloads set or overwrite one key and return the same instance, so calls can be
	    /// chained.
	    /// </summary>
	    public static JsonData Add( JsonData json, string key, string val )
	    {
		    json[key] = val;
		    return json;
	    }
	
	    public static JsonData Add( JsonData json, string key, int val )
	    {
		    json[key] = val;
		    return json;
	    }
	
	    public static JsonData Add( JsonData json, string key, JsonData val )
	    {
		    json[key] = val;
		    return json;
	    }

	    // other data structs Json convert
	
	    public static EntityIdData JsonToEntityId( JsonData json )
	    {
            // A null input still yields a default EntityIdData rather than null.
            EntityIdData entId = new EntityIdData();
            if (json != null)
            {
                entId.FromJsonData(json);
            }
		    return entId;
	    }
	
	    public static EntityIdData GetEntityId( JsonData json, string key )
	    {
		    // Unlike GetJsonData, this indexes the key without checking Keys first.
		    return JsonToEntityId( json[key] as JsonData );
	    }

        public static PetData GetPet(JsonData json, string key)
        {
            // Any exception from the key lookup or from PetData parsing is logged and turned into
            // a null result.
            try
            {
                PetData pet = new PetData();
                pet.FromJsonData(json[key]);
                return pet;
            }
            catch (Exception e)
            {
                Console.WriteLine(
                    "GetPetFromJsonException:{0}\n{1}", e.Message, e.StackTrace
                );
            }

            return null;
        }
    }
}
