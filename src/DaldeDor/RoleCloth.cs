using UnityEngine;
using LitJson;

namespace DaldeDor {
	/// <summary>
	/// Index of a role's sprite layer (RoleAni.parts); a higher index draws on top. Wing 3, Cloth 4,
	/// Hair 5 and WingFront 7 are fixed by RoleAni; the rest are chosen: the effects take 0 and 9,
	/// the two layers RoleAni keeps animating while the role stands.
	/// </summary>
	public enum RolePart {
		Ride_SE = 0,
		Ride = 1,
		Body = 2,
		Wing = 3,
		Cloth = 4,
		Hair = 5,
		Hat = 6,
		WingFront = 7,
		RideFront = 8,
		Ride_SE_Front = 9,
	}

	/// <summary>
	/// Part number of a ClothInfo, the index of ClothInfo.PartNames.
	/// </summary>
	public enum EClothPart {
		Body = 1,
		Cloth = 2,
		Wing = 3,
		Hair = 4,
		Color = 5,
		Hat = 6,
		NameTag = 7,
		Bubble = 8,
	}

	public class ColorInfo: StaticInfo {
		public int r = 0;
		public int g = 0;
		public int b = 0;
        public int hair_init = 0;
        public int price = 0;
		public static ColorInfo GetInfo(int id) {
			return InfoMgr<ColorInfo>.GetInfo (id);
		}
	}
	public class ClothInfo : StaticInfo {
		public string sex = null;
		public int part = 0;
		public string res = null;
		public string showName = null;
		public string color = null;
		public int price = 0;
		public string icon = null;
		public int init = 0;
		public int open = 0;
		public int nc = 0;  // need color
		public int nh = 0; // need hair
		public int nw = 0; // need wings
		/// <summary>
		/// Index is the part number; slot 0 is unused.
		/// </summary>
		public static string[] PartNames = new string[] {string.Empty, "肤色", "衣服", "翅膀", "发型", "发色", "帽子", "名牌", "气泡框", "特效", "面部特征"};
		
		public static ClothInfo GetInfo(int id) {
			return InfoMgr<ClothInfo>.GetInfo (id);
		}
		public bool SexMatch(int nSex) {
			// An empty sex fits both; nSex 0 means female and any other value means male.
			return this.sex == string.Empty || this.sex == (nSex == 0 ? "女" : "男");
		}
	}
	public class LihuiInfo : StaticInfo {
		public string sex = null;
		public int part = 0;
		public string[] res = new string[2];
		public string color = null;
		public int price = 0;
		public int init = 0;
		public int open = 0;
		public int x = 0;
		public int y = 0;
		public int x2 = 0;
		public int y2 = 0;

		public static string[] PartNames = new string[] {string.Empty, "肤色", "服装", "面部表情", "眼镜口罩", "耳麦", "发型", "围脖", "背景", "背景装饰", "面部特征"};
		public static LihuiInfo GetInfo(int id) {
			return InfoMgr<LihuiInfo>.GetInfo (id);
		}
		/// <summary>
		/// Maps a display part name back to its part number; slot 0 is never matched and an unknown
		/// name gives -1.
		/// </summary>
		public static int part2Idx(string part) {
			for (int i = 1; i < PartNames.Length; ++i) {
				if (PartNames [i] == part) {
					return i;
				}
			}
			return -1;
		}
		public bool SexMatch(int nSex) {
			return this.sex == string.Empty || this.sex == (nSex == 0 ? "女" : "男");
		}
	}

    public class RoleCloth : RoleObjData {
		public override bool ValidTest ()
		{
			// One owned id may come from any of four tables.
			return this.IsCloth () || this.IsNameTag () || this.IsBubble () || this.IsColor ();
		}
		public bool IsCloth() {
			return ClothInfo.GetInfo (this.id) != null;
		}
		public bool IsNameTag() {
			return NameTagInfo.GetInfo (this.id) != null;
		}
		public bool IsBubble() {
			return BubbleInfo.GetInfo (this.id) != null;
		}
		public bool IsColor() {
			return ColorInfo.GetInfo (this.id) != null;
		}
    }
	public class RoleLihui: RoleObjData {
		public override bool ValidTest ()
		{
			return LihuiInfo.GetInfo (this.id) != null;
		}
	}
}
