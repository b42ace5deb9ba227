/*
 * Keeps one displayed pet's visuals per role row in the pet_show table. PetShowData stores its
 * PetVisualData in SQL as escaped JSON text and reads it back from either text or an embedded
 * object. PetShowMgr finds an entry by the pet's guid.
 */
using System;
using LitJson;

namespace DaldeDor
{
	public class PetShowData : RoleObjData
	{
		public PetVisualData pet = new PetVisualData();

        public PetShowData()
		{}

        public override string GetTableName()
		{
			return "pet_show";
		}

		public override void FromJsonData(JsonData jsonData)
		{
			base.FromJsonData(jsonData);
			try
			{
				// The pet value may be JSON text, as the SQL statements store it, or an object.
				// Any failure is swallowed, and pet keeps whatever it already held.
				if(jsonData["pet"].IsString)
				{
					pet.FromJsonData(JsonMapper.ToObject((string)jsonData["pet"]));
				}
				else
				{
					pet.FromJsonData(jsonData["pet"]);
				}
			}
			catch(Exception)
			{
			}
		}

		public override JsonData ToJsonData()
        {
            JsonData jsonData = base.ToJsonData();
            jsonData["pet"] = pet.ToJsonData();
            return jsonData;
        }

        public override string GetSqlInsert()
        {
            return string.Format("insert ignore {0} set uid={1},id={2},pet='{3}'", 
				GetTableName(),
				uid,
				id,
				SqlText.Escape(pet.ToJsonData().ToJson()));
        }

        public override string GetSqlUpdate()
        {
            return string.Format("update {0} set pet='{3}' where uid={1} and id={2}",
                 GetTableName(),
                 uid,
                 id,
                 SqlText.Escape(pet.ToJsonData().ToJson()));
        }
	}

	public class PetShowMgr : RoleObjDataMgr<PetShowData>
	{
		public PetShowMgr()
		{}

		public PetShowData FindByPetGuid(string guid)
		{
			return FindData(
				(PetShowData data) => {
					return data.pet.guid == guid;
				}
			);
		}
	}
}
