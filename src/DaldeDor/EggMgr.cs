/*
 * Stores PetEgg records and finds them by slot: GetEggAtPos returns the egg whose pos matches,
 * HasEggAtPos treats a null result as no egg, and CreateEgg only builds a new egg without storing
 * it.
 */
using LitJson;

namespace DaldeDor
{
    public class EggMgr : GuidObjDataMgr<PetEgg>
    {
        public EggMgr() : base()
        {
        }

        public PetEgg GetEggAtPos(int pos)
        {
            return FindData((egg) => { return egg.pos == pos; });
        }

        public bool HasEggAtPos(int pos)
        {
            return null != GetEggAtPos(pos);
        }


        public PetEgg CreateEgg()
        {
            return new PetEgg();
        }
    }
}
