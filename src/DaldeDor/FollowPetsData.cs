/*
 * Keeps the ordered list of following pets as PetVisualData entries, matched by guid. FromJsonData
 * rebuilds the list from a JSON array. ToJsonData writes full entries, while GetSaveJsonData
 * writes only guids.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace DaldeDor
{
	public class FollowPetsData : JsonableData
	{
		public List<PetVisualData> followPets = new List<PetVisualData>();

		public FollowPetsData()
		{
		}

		public void FromJsonData(JsonData json)
		{
			// Null or non-array input leaves the current list unchanged rather than clearing it.
			if (json == null || !json.IsArray)
				return;

			followPets.Clear();
			for (int i = 0; i < json.Count; i++)
			{
				PetVisualData data = new PetVisualData();
				data.FromJsonData(json[i]);
				followPets.Add(data);
			}
		}

		public bool PetIsFollowing(string petGuid)
		{
			foreach (PetVisualData data in followPets)
			{
				if (data.guid == petGuid)
					return true;
			}

			return false;
		}

		public int Count
		{
			get { return followPets.Count; }
		}

		public void RemoveAt(int idx)
		{
			followPets.RemoveAt(idx);
		}

		public void Add(PetData pet)
		{
			// Builds a separate PetVisualData from the pet's JSON form instead of storing the
			// PetData itself. Duplicates are not checked.
			PetVisualData data = new PetVisualData();
			data.FromJsonData(pet.ToJsonData());
			followPets.Add(data);
		}

		public bool Remove(string petGuid)
		{
			// Removes only the first entry with this guid and returns false when none matches.
			for (int i = 0; i < followPets.Count; ++i)
			{
				if (followPets[i].guid == petGuid)
				{
					followPets.RemoveAt(i);
					return true;
				}
			}

			return false;
		}

		public JsonData ToJsonData()
		{
			JsonData jsonData = new JsonData();
			jsonData.SetJsonType(JsonType.Array);
			for (int i = 0; i < followPets.Count; ++i)
			{
				jsonData.Add(followPets[i].ToJsonData());
			}

			return jsonData;
		}

		public JsonData GetSaveJsonData()
		{
			JsonData jsonData = new JsonData();
			jsonData.SetJsonType(JsonType.Array);
			for (int i = 0; i < followPets.Count; ++i)
			{
				// Only guids are written here, unlike ToJsonData, which writes each full entry.
				jsonData.Add(followPets[i].guid);
			}
			return jsonData;
		}
	}
}
