/*
 * Role data stored in the pet_skin table. It adds only the table name.
 */
namespace DaldeDor
{
    public class PetSkinData : RoleObjData
	{
		public PetSkinData()
		{}

        public override string GetTableName()
		{
			return "pet_skin";
		}
	}
}
