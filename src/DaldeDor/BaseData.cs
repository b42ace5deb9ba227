/*
 * Defines the identity, position and movement records of map entities. Each is exposed to Lua and
 * converted to and from LitJson objects with one- or two-letter keys. EntityIdData names an entity
 * by type and serial and has value equality, so it can serve as a hash key. EntityPosData holds a
 * map, a map instance, a grid cell and h. EntityMoveData holds the next cell plus movement values.
 * Each FromJsonData reads every key its ToJsonData writes, so the output of one is accepted by the
 * other.
 */
using System;
using SLua;
using UnityEngine;
using DaldeDor;
using LitJson;

namespace DaldeDor
{
    // Sent as "t"; the values are chosen (plain order), each below 10 as GetHashCode needs.
    public enum EntityType
    {
        Role,
        Npc,
        MapArea,
        MapObj,
        FollowPet,
    }

    [CustomLuaClass]
    public class EntityIdData : JsonableData
    {
        public EntityIdData()
        {
        }

        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData["s"] = this.serial;
            jData["t"] = (int)this.eType;
            jData["n"] = this.name;

            return jData;
        }

        public void FromJsonData(JsonData jsonData)
        {
            this.serial = (int)jsonData["s"];
            this.eType = (EntityType)((int)jsonData["t"]);
            this.name = (string)jsonData["n"];
        }

        /// <summary>
        /// Only an exact EntityIdData can match, so a subclass instance returns false even with the
        /// same type and serial; the real comparison is left to operator ==.
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            if (obj.GetType() != typeof(EntityIdData))
            {
                return false;
            }
            EntityIdData c = (EntityIdData)obj;

            return this == c;
        }

        public override int GetHashCode()
        {
            // Consistent with ==, which ignores name: ids that compare equal get the same hash.
            // Example: serial 42 of type Npc (1) gives 42 * 10 + 1 = 421.
            return serial * 10 + (int)eType;
        }

        public override string ToString()
        {
            // Gives the type name and serial, such as Npc_42; name is left out.
            return eType.ToString() + "_" + serial.ToString();
        }

        /// <summary>
        /// Two nulls compare equal and a null never equals an instance; otherwise type and serial
        /// are compared.
        /// </summary>
        public static bool operator ==(EntityIdData left, EntityIdData right)
        {
            // The reference check also covers two nulls. ReferenceEquals is used instead of == on
            // the operands because == would call this operator again.
            if (ReferenceEquals(left, right)) return true;
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;
            // name is not compared, so two ids that differ only in name are equal.
            return left.eType == right.eType && left.serial == right.serial;
        }

        public static bool operator !=(EntityIdData left, EntityIdData right)
        {
            return !(left == right);
        }

        public EntityType eType;
        public int serial;
        public string name = string.Empty;

        /// <summary>
        /// Shared default instance: type Role (value 0), serial 0 and an empty name.
        /// </summary>
        public static EntityIdData sys = new EntityIdData();
    }

    [CustomLuaClass]
    public class EntityPosData : JsonableData
    {
        public EntityPosData()
        {
        }

        /// <summary>
        /// The clone gets its own GridPos, so moving the clone's grid never moves this one; Copy
        /// does the same field by field into an existing object.
        /// </summary>
        public EntityPosData Clone()
        {
            EntityPosData newOne = new EntityPosData();
            newOne.mapId = this.mapId;
            newOne.mapInstanceId = this.mapInstanceId;
            newOne.grid.x = this.grid.x;
            newOne.grid.y = this.grid.y;
            newOne.h = this.h;

            return newOne;
        }

        public void Copy(EntityPosData pos)
        {
            mapId = pos.mapId;
            mapInstanceId = pos.mapInstanceId;
            grid.x = pos.grid.x;
            grid.y = pos.grid.y;
            h = pos.h;
        }

        public bool SameAs(EntityPosData pos)
        {
            if (pos == null)
                return false;

            // mapInstanceId is not compared, so the same cell in two instances of one map counts
            // as the same position.
            return mapId == pos.mapId && grid.x == pos.grid.x && grid.y == pos.grid.y && h == pos.h;
        }

        public JsonData ToJsonData()
        {
            JsonData localEntityPosData = new JsonData();
            localEntityPosData["m"] = mapId;
            localEntityPosData["i"] = mapInstanceId;
            localEntityPosData["x"] = grid.x;
            localEntityPosData["y"] = grid.y;
            localEntityPosData["h"] = h;
            return localEntityPosData;
        }

        public void FromJsonData(JsonData jsonData)
        {
            this.mapId = (int)jsonData["m"];
            // The instance id may be parsed as a long or as an int, and the cast must match the
            // stored kind, so both cases are read.
            if (jsonData["i"].IsLong)
            {
                this.mapInstanceId = (long)jsonData["i"];
            }
            else
            {
                this.mapInstanceId = (int)jsonData["i"];
            }
            this.grid.x = (int)jsonData["x"];
            this.grid.y = (int)jsonData["y"];
            this.h = (int)jsonData["h"];
        }

        public int mapId;
        public long mapInstanceId;
        public GridPos grid = new GridPos();
        public int h = 3;

        /// <summary>
        /// Sets the map and the cell and resets the instance id to 0; h keeps its current value.
        /// </summary>
        public void SetData(int m, int x, int y)
        {
            this.mapId = m;
            this.mapInstanceId = 0;
            this.grid.x = x;
            this.grid.y = y;
        }

        public int Distance(EntityPosData epd)
        {
            // Positions on different maps return int.MaxValue, so they always compare as farther
            // than any real grid distance.
            if (this.mapId != epd.mapId)
            {
                return int.MaxValue;
            }
            return grid.Distance(epd.grid);
        }

        public string GetMapName()
        {
            // The name comes from the MapInfo entry looked up by mapId.
            return MapInfo.GetInfo(mapId).GetName();
        }
    }

    /// <summary>
    /// Values of EntityMoveData.moveAct: 0 stands or walks.
    /// </summary>
    public enum EMoveAct
    {
        Stand = 0,
    }

    [CustomLuaClass]
    public class EntityMoveData : JsonableData
    {
        public EntityMoveData()
        {
        }

        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData["x"] = this.gridNext.x;
            jData["y"] = this.gridNext.y;
            jData["a"] = this.moveAct;
            jData["sp"] = this.moveSpeed;
            jData["rd"] = ride;
            jData["fc"] = faceDir;

            return jData;
        }

        public void FromJsonData(JsonData jData)
        {
            this.gridNext.x = (int)jData["x"];
            this.gridNext.y = (int)jData["y"];
            this.moveAct = (int)jData["a"];
            this.moveSpeed = (int)jData["sp"];

            ride = (int)jData["rd"];
            faceDir = (int)jData["fc"];
        }

        public int moveAct;

        public int moveSpeed;

        public int ride;
        public int faceDir;

        /// <summary>
        /// moving is neither written by ToJsonData nor read by FromJsonData, so it stays local to
        /// this object.
        /// </summary>
        public bool moving;
        public GridPos gridNext = new GridPos();
    }
}
