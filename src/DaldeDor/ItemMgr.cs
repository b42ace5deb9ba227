/*
 * Inventory of ItemData records looked up by item id. Counts are added up to a stack cap and
 * removed only when enough are held. Other helpers count the kinds of items held and copy those
 * counts into PropMgr properties.
 */
using SLua;
using System.Collections.Generic;

namespace DaldeDor
{
	[CustomLuaClass]
	public class ItemMgr : RoleObjDataMgr<ItemData>
	{
		public ItemMgr()
		{
		}

		public ItemData AddItem(int itemId, int itemCnt)
		{
			if (ItemInfo.GetInfo(itemId) == null)
			{
				return null;
			}
			// Unknown ids and counts of 0 or less return null without touching the table.
			if (itemCnt <= 0)
			{
				return null;
			}
			ItemData itemData = FindById(itemId);
			if (itemData == null)
			{
				itemData = new ItemData();
				itemData.Create(itemId, itemCnt);
				AddData(itemData);
			}
			else
			{
				itemData.cnt += itemCnt;
				// A positive stack caps the total, and stack 0 means no cap. Example: stack 99
				// holding 95 plus 10 ends at 99.
				if (itemData.info.stack > 0 && itemData.cnt > itemData.info.stack)
				{
					itemData.cnt = itemData.info.stack;
				}
				UpdateData(itemData);
			}
			return itemData;
		}

		public ItemData FindItem(int itemId)
		{
			if (table.ContainsKey(itemId))
			{
				return table[itemId];
			}
			return null;
		}

		public int GetItemCount(int itemId)
		{
			ItemData itemData = FindItem(itemId);
			if (itemData != null)
			{
				return itemData.cnt;
			}
			return 0;
		}

		public ItemData RemoveItem(int itemId, int removeCnt)
		{
			if (removeCnt <= 0)
			{
				return null;
			}
			ItemData itemData = FindById(itemId);
			if (itemData == null)
			{
				return null;
			}
			// Removal is all or nothing: holding fewer than asked returns null and leaves the
			// count alone. A count brought to 0 keeps its record.
			if (itemData.cnt >= removeCnt)
			{
				itemData.cnt -= removeCnt;
				UpdateData(itemData);
				return itemData;
			}
			return null;
		}

		public void ClearItem(int itemId)
		{
			RemoveItem(itemId, GetItemCount(itemId));
		}

		public int P
		{
			get
			{
				return GetItemCount(990001);
			}
		}

		public int Y
		{
			get
			{
				return GetItemCount(990003);
			}
		}

		public int D
		{
			get
			{
				return GetItemCount(990002);
			}
		}

		public int BP
		{
			get
			{
				return GetItemCount(990005);
			}
		}

		public int CountBerryType()
		{
			int count = 0;
			foreach (ItemData current in table.Values)
			{
				if (current.cnt > 0 && current.info.IsBerry())
				{
					count++;
				}
			}
			return count;
		}

		public int CountCarryType()
		{
			int count = 0;
			foreach (ItemData current in table.Values)
			{
				// Carry items are held ids from 140000 up to 149999.
				if (current.cnt > 0 && current.id >= 140000 && current.id < 150000)
				{
					count++;
				}
			}
			return count;
		}

		public int CountRideType()
		{
			int count = 0;
			foreach (ItemData current in table.Values)
			{
				if (current.cnt > 0 && current.info.IsRide())
				{
					count++;
				}
			}
			return count;
		}

		public bool HasMegaEvoItem()
		{
			return GetItemCount(236009) > 0 || GetItemCount(236017) > 0 || GetItemCount(236018) > 0 || GetItemCount(236019) > 0;
		}

		/// <summary>
		/// Each held item counts in only one bucket, checked as carry range first, then ride, then
		/// berry. A property is written only when its count changed, and the result says whether
		/// any was.
		/// </summary>
		public bool CountItemTypesForMedal(PropMgr propMgr)
		{
			bool result = false;
			int carryCount = 0;
			int berryCount = 0;
			int rideCount = 0;
			foreach (ItemData current in table.Values)
			{
				if (current.cnt > 0)
				{
					if (current.id >= 140000 && current.id < 150000)
					{
						carryCount++;
					}
					else if (current.info.IsRide())
					{
						rideCount++;
					}
					else if (current.info.IsBerry())
					{
						berryCount++;
					}
				}
			}
			if (carryCount != propMgr.GetPropInt("carryitem"))
			{
				propMgr.SetProp("carryitem", carryCount);
				result = true;
			}
			if (berryCount != propMgr.GetPropInt("berryitem"))
			{
				propMgr.SetProp("berryitem", berryCount);
				result = true;
			}
			if (rideCount != propMgr.GetPropInt("rideitem"))
			{
				propMgr.SetProp("rideitem", rideCount);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Returns the first key met when looping over the table, or 0 when it is empty.
		/// </summary>
		public int GetFirstItemId()
		{
			foreach (KeyValuePair<int, ItemData> current in table)
			{
				return current.Key;
			}
			return 0;
		}
	}
}
