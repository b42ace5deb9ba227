/*
 * Skin rows are grouped per pet in dictSkins as they load. A pet whose skins are all hidden still
 * gets an empty list, and hidden skins are left out. Lookups by id go through InfoMgr.
 */
using System.Collections.Generic;
using SLua;
using LitJson;

namespace DaldeDor
{
	public class PetSkinInfo : StaticInfo
	{
		public static Dictionary<int, List<PetSkinInfo> > dictSkins = new Dictionary<int, List<PetSkinInfo>>();
		public int pet = 0;
		public string res = string.Empty;
		public int sg = 0;
		public int price = 0;
		public int scale = 0;
		public int hide = 0;
		public int fame = 0;

		public PetSkinInfo()
			: base()
		{ }

		public static PetSkinInfo GetInfo(int infoId)
		{
			return InfoMgr<PetSkinInfo>.GetInfo(infoId);
		}

		public override void Init()
		{
			base.Init();
			if (!dictSkins.ContainsKey(pet))
			{
				dictSkins.Add(pet, new List<PetSkinInfo>());
			}
			if (hide == 0)
				dictSkins[pet].Add(this);
		}
	}
}
