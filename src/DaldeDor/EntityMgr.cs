/*
 * Holds entities of type T keyed by their id.serial, with lookups, a tick that forwards to each
 * entity's OnHeartBeat, and a visitor. HeartBeat and DoEach iterate over a snapshot of the keys,
 * so callbacks may add or remove entities during a pass. Removed entities are skipped, and added
 * ones are first visited on the next pass.
 */
using System.Collections.Generic;

namespace DaldeDor
{
    [SLua.CustomLuaClass]
	public class EntityMgr<T> where T: Entity, new()
	{
		public Dictionary<int, T> entities = new Dictionary<int, T>();

		public delegate bool DelegateDoEachEntity(T ent);

		public EntityMgr()
		{

		}

        public T Find(int serial)
        {
            if (entities.ContainsKey(serial))
            {
                return entities[serial];
            }
            return null;
        }

		public void Remove(int serial)
		{
			entities.Remove(serial);
		}

        public void HeartBeat(int msDelta)
        {
            List<int> willRemove = new List<int>(entities.Keys);
            foreach (int serial in willRemove)
            {
                if (entities.ContainsKey(serial))
                    entities[serial].OnHeartBeat(msDelta);
            }
        }

		/// <summary>
		/// Stops at the first call that returns false.
		/// </summary>
		public void DoEach(DelegateDoEachEntity doEachFunc)
		{
            //< 这里队举都不能写成猜list里边的元素，因为doEachFunc可能增加或移除元素
            List<int> willRemove = new List<int>(entities.Keys);
            foreach (int serial in willRemove )
			{
                if (entities.ContainsKey(serial))
                    if (!doEachFunc(entities[serial]))
                        break;
			}
		}

        /// <summary>
        /// Linear scans that return the first match in dictionary enumeration order, or null when
        /// nothing matches.
        /// </summary>
        public T FindByName(string name)
        {
            foreach (T ret in entities.Values)
            {
                if (ret.id.name == name)
                {
                    return ret;
                }
            }
            return null;
        }

        public T FindByPos(GridPos grid)
        {
            foreach (T ret in entities.Values)
            {
                if (ret.pos.grid == grid)
                {
                    return ret;
                }
            }
            return null;
        }

        public T FindNearPos(GridPos grid, int distance)
        {
            foreach (T ret in entities.Values)
            {
                if (GridPos.Distance(ret.pos.grid, grid) <= distance)
                {
                    return ret;
                }
            }
            return null;
        }

		/// <summary>
		/// A duplicate serial is refused with false, and the existing entry stays in place.
		/// </summary>
		public bool Add(T ert)
		{
			if (entities.ContainsKey(ert.id.serial))
			{
				return false;
			}
			entities.Add(ert.id.serial, ert);
			return true;
		}
	}
}
